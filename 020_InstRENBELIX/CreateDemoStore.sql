-- Loads a small demo store into the database created by CreateDB.sql (MariaDB's dialect; run by sqlcmd -d <db>).
INSERT INTO RENBELIX_Measure_Dimension (measure, sortOrder) VALUES ('in', 1), ('cm', 2);
INSERT INTO RENBELIX_Template (name, template, timeUpdated, DisplayName) VALUES
    ('OrderReceived', '<subject>Your %Store.Name% order %Order.OrderNumber%</subject><p>Thank you for your order.</p>%Order.DetailHtml%', NOW(), 'Order received'),
    ('PaymentFailure', '<subject>Payment failed for order %Order.OrderNumber%</subject><p>The payment of order %Order.OrderNumber% failed.</p>', NOW(), 'Payment failure');
