-- Loads a small demo store into the database created by CreateDB.sql (MariaDB's dialect; run by sqlcmd -d <db>).
-- Stored cards are left out: their numbers are encrypted with the key file that the installer writes after this script.
INSERT INTO RENBELIX_Measure_Dimension (Id, measure, sortOrder) VALUES (1, 'in', 1), (2, 'cm', 2);
INSERT INTO RENBELIX_Measure_Weight (Id, measure, sortOrder) VALUES (1, 'lb', 1), (2, 'kg', 2);
INSERT INTO RENBELIX_Ship_Estimate_lkp (shipEstimateId, estimate, leadTimeDays) VALUES (1, 'Ships in 1-2 days', 2), (2, 'Instant download', 0);
INSERT INTO RENBELIX_Referral_lkp (referralId, source, sortOrder) VALUES (1, 'Search engine', 1), (2, 'Friend', 2), (3, 'Magazine', 3);
INSERT INTO RENBELIX_Role (roleId, name, discountRate, minOrderAmount) VALUES (1, 'Wholesale', 0.2000, 100);

INSERT INTO RENBELIX_Image (imageId, bits, mime, timeUpdated) VALUES (1, X'89504E470D0A1A0A0000000D4948445200000002000000020802000000FDD49A730000001049444154789C6338212707440C100A001F260411A28F22AF0000000049454E44AE426082', 'image/png', NOW()), (2, X'89504E470D0A1A0A0000000D4948445200000002000000020802000000FDD49A730000001049444154789C6390933B01440C100A0019D604114A10521C0000000049454E44AE426082', 'image/png', NOW());
INSERT INTO RENBELIX_File (name, bits, mime, timeUpdated) VALUES ('terms.txt', 'Goods can be returned within 30 days.', 'text/plain', NOW());
INSERT INTO RENBELIX_Manufacturer (manufacturerId, name, url, imageId) VALUES (1, 'Acme Apparel', 'http://acme.example', 1), (2, 'Paper Press', NULL, NULL);

INSERT INTO RENBELIX_Category (categoryId, parentCategoryId, name, description, fullPath, sortOrder) VALUES
    (1, NULL, 'Apparel', 'Clothes for every day', 'Apparel', 1), (2, 1, 'Shirts', 'Shirts and tops', 'Apparel/Shirts', 1),
    (3, NULL, 'Books', 'Printed and electronic books', 'Books', 2);

INSERT INTO RENBELIX_Product (productId, sku, productName, shortDescription, quantity, price, retailPrice, salePrice, cost, manufacturerId,
    statusId, productTypeId, shipTypeId, shipEstimateId, taxTypeId, weight, weightMeasureId, length, height, width, dimensionMeasureId,
    sortOrder, timeCreated, showIfOutofStock, defaultImageId, useAttributeImageInCart) VALUES
    (1, 'SHIRT-001', 'Classic Shirt', 'A cotton shirt.', 500, 25.0000, 30.0000, NULL, 10.0000, 1, 1, 1, 1, 1, 1, 0.5, 1, 12, 1, 10, 1, 1, NOW(), TRUE, 1, TRUE),
    (2, 'BOOK-001', 'Store Handbook', 'How to run a store.', 20, 40.0000, 45.0000, 35.0000, 15.0000, 2, 1, 1, 1, 1, 2, 2, 1, 9, 1, 6, 1, 2, NOW(), TRUE, 2, FALSE),
    (3, 'EBOOK-001', 'Store Handbook (e-book)', 'The handbook as a PDF.', NULL, 20.0000, NULL, NULL, NULL, 2, 1, 1, 2, 2, 1, NULL, NULL, NULL, NULL, NULL, NULL, 3, NOW(), TRUE, NULL, FALSE);
-- A gift certificate, and a newsletter billed every billingCycle months.
INSERT INTO RENBELIX_Product (productId, sku, productName, shortDescription, quantity, price, manufacturerId, statusId, productTypeId,
    shipTypeId, shipEstimateId, taxTypeId, sortOrder, timeCreated, billingCycle) VALUES
    (4, 'GIFT-CERTIFICATE', 'Gift Certificate', 'A gift certificate sent by e-mail.', NULL, 25.0000, 2, 1, 3, 2, 2, 2, 4, NOW(), NULL),
    (5, 'NEWSLETTER-MONTHLY', 'Store Newsletter', 'The store newsletter, billed monthly.', NULL, 5.0000, 2, 1, 1, 2, 2, 1, 5, NOW(), 1);
INSERT INTO RENBELIX_Product_Category (productId, categoryId, isFeatured, featuredSortOrder) VALUES (1, 2, TRUE, 1), (2, 3, FALSE, 0), (3, 3, FALSE, 0);
INSERT INTO RENBELIX_Product_Image (productId, imageId, imageTitle, sortOrder) VALUES (1, 1, 'Red', 1), (1, 2, 'Blue', 2), (2, 2, 'Cover', 1);
INSERT INTO RENBELIX_Product_Descriptor (productId, title, descriptor, isBulletedList, sortOrder) VALUES
    (1, 'Care', 'Machine wash;Tumble dry', TRUE, 1), (2, 'About', 'Two hundred pages on running a store.', FALSE, 1);
INSERT INTO RENBELIX_Attribute (attributeId, name, isRequired) VALUES (1, 'Color', TRUE), (2, 'Size', TRUE);
INSERT INTO RENBELIX_Product_Attribute (productAttributeId, productId, attributeId, sortOrder) VALUES (1, 1, 1, 1), (2, 1, 2, 2);
INSERT INTO RENBELIX_Product_Attribute_Value (productAttributeValueId, productAttributeId, value, priceAdjustment, quantity, imageId, sortOrder) VALUES
    (1, 1, 'Red', 0, 500, 1, 1), (2, 1, 'Blue', 0, 0, 2, 2), (3, 2, 'M', 0, NULL, NULL, 1), (4, 2, 'XL', 2.5000, NULL, NULL, 2);

INSERT INTO RENBELIX_User (userId, userName, email, created, newsLetter, referralId) VALUES (1, 'demo', 'demo@example.com', NOW(), TRUE, 2);
INSERT INTO RENBELIX_Address (addressId, userId, isBilling, isDefaultShipping, firstName, lastName, companyName, address, address2, city,
    state, zipcode, countryId, phone, phoneExt) VALUES
    (1, 1, TRUE, FALSE, 'Dana', 'Demo', NULL, '1 Main Street', NULL, 'Springfield', 'IL', '62701', 1, '555-0100', NULL),
    (2, 1, FALSE, TRUE, 'Dana', 'Demo', NULL, '1 Main Street', NULL, 'Springfield', 'IL', '62701', 1, '555-0100', NULL),
    (3, NULL, FALSE, FALSE, 'Dana', 'Demo', NULL, '1 Main Street', NULL, 'Springfield', 'IL', '62701', 1, '555-0100', NULL),
    (4, NULL, FALSE, FALSE, 'Dana', 'Demo', NULL, '1 Main Street', NULL, 'Springfield', 'IL', '62701', 1, '555-0100', NULL);
UPDATE RENBELIX_User SET billingAddressId = 1 WHERE userId = 1;

INSERT INTO RENBELIX_Order (orderId, orderNumber, userId, created, orderStatusId, shippingMethod, email, userIp, shippingAddressId,
    billingAddressId, checkoutPaymentTypeId) VALUES (1, '100001', 1, NOW() - INTERVAL 2 DAY, 5, 'UPS Ground', 'demo@example.com', '127.0.0.1', 3, 4, 7);
INSERT INTO RENBELIX_ShipTracking (shipTrackingId, carrierId, trackingNumber, shipDate) VALUES (1, 1, '1Z999AA10123456784', NOW() - INTERVAL 1 DAY);
INSERT INTO RENBELIX_Order_Item (orderId, productId, sku, productName, productTypeId, imageId, shipEstimate, quantity, price, originalPrice,
    attributeValueIds, attributes, shipTrackingId) VALUES
    (1, 1, 'SHIRT-001', 'Classic Shirt', 1, 1, 'Ships in 1-2 days', 2, 25.0000, 25.0000, '1,3', 'Color:Red,Size:M', 1),
    (1, 2, 'BOOK-001', 'Store Handbook', 1, 2, 'Ships in 1-2 days', 1, 35.0000, 35.0000, NULL, NULL, NULL);
INSERT INTO RENBELIX_Order_Total (orderId, name, note, amount, sortOrder) VALUES (1, 'Subtotal', NULL, 85.0000, 1),
    (1, 'Shipping', 'UPS Ground', 7.5000, 2), (1, 'Tax', NULL, 0, 3), (1, 'Order Total', NULL, 92.5000, 4);
-- The demo user's newsletter subscription, whose next billing is due.
INSERT INTO RENBELIX_Address (addressId, userId, isBilling, isDefaultShipping, firstName, lastName, companyName, address, address2, city,
    state, zipcode, countryId, phone, phoneExt) VALUES
    (5, NULL, FALSE, FALSE, 'Dana', 'Demo', NULL, '1 Main Street', NULL, 'Springfield', 'IL', '62701', 1, '555-0100', NULL),
    (6, NULL, FALSE, FALSE, 'Dana', 'Demo', NULL, '1 Main Street', NULL, 'Springfield', 'IL', '62701', 1, '555-0100', NULL);
INSERT INTO RENBELIX_Order (orderId, orderNumber, userId, created, orderStatusId, shippingMethod, email, userIp, shippingAddressId,
    billingAddressId, checkoutPaymentTypeId) VALUES (2, '100002', 1, NOW() - INTERVAL 35 DAY, 7, 'Download/Service', 'demo@example.com',
    '127.0.0.1', 5, 6, 1);
INSERT INTO RENBELIX_Order_Item (orderId, productId, sku, productName, productTypeId, imageId, shipEstimate, quantity, price, originalPrice,
    billingCycle, nextBillingDate) VALUES (2, 5, 'NEWSLETTER-MONTHLY', 'Store Newsletter', 1, NULL, 'Instant download', 1, 5.0000, 5.0000,
    1, NOW() - INTERVAL 5 DAY);
INSERT INTO RENBELIX_Order_Total (orderId, name, note, amount, sortOrder) VALUES (2, 'Subtotal', NULL, 5.0000, 1), (2, 'Order Total', NULL, 5.0000, 2);
INSERT INTO RENBELIX_Order_Note (orderId, note, created) VALUES (1, 'Paid by bank transfer.', NOW() - INTERVAL 1 DAY);
INSERT INTO RENBELIX_PaymentTransaction (orderId, paymentGatewayTypeId, paymentTransactionTypeId, transactionDate, amount, response,
    authorizationCode, success) VALUES (1, 5, 2, NOW() - INTERVAL 1 DAY, 92.5000, 'Approved', 'TRANSFER-1', TRUE);

INSERT INTO RENBELIX_Template (name, template, timeUpdated, DisplayName) VALUES
    ('OrderReceived', '<subject>Your order %Order.OrderNumber%</subject><p>Thank you for your order at %Site.URL%.</p>%Order.DetailHtml%', NOW(), 'Order received'),
    ('OrderShipped', '<subject>Order %Order.OrderNumber% has shipped</subject><p>Tracking: %Order.ShipTrackings%</p>', NOW(), 'Order shipped'),
    ('PaymentFailure', '<subject>Payment failed for order %Order.OrderNumber%</subject><p>The payment of order %Order.OrderNumber% failed.</p>', NOW(), 'Payment failure');

INSERT INTO RENBELIX_Block (blockId, blockTypeId, data, name) VALUES
    (1, 3, '<html>Welcome to the demo store.</html>', 'Welcome'),
    (2, 2, '<PageBlockContainerData xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema"><Content>%%1%%</Content><LeftMasterColumnDisabled>false</LeftMasterColumnDisabled><RightMasterColumnDisabled>false</RightMasterColumnDisabled><TopMasterColumnDisabled>false</TopMasterColumnDisabled><BottomMasterColumnDisabled>false</BottomMasterColumnDisabled></PageBlockContainerData>', 'HomePage');
INSERT INTO RENBELIX_Block_Reference (BlockId, Name, RefCount) VALUES (1, 'WelcomeText', 1);
INSERT INTO RENBELIX_Page (pageId, name, deletable, blockId) VALUES (1, 'Home', FALSE, 2);

-- A mail campaign with its template and post, and one queued e-mail of it.
INSERT INTO RENBELIX_Template (name, template, timeUpdated, DisplayName) VALUES ('Newsletter',
    '<subject>%Post.Title%</subject><p>Dear %ToEmailAddress%,</p>%Post.Content%<p><a href="%Post.Url%">Read it at %Store.Name%</a> (%Post.UserAlias%, %Post.TimeCreated%)</p>',
    NOW(), 'Newsletter');
UPDATE RENBELIX_User SET userAlias = 'Dana from the store' WHERE userId = 1;
INSERT INTO RENBELIX_EmailCampaign (emailCampaignId, name, templateName) VALUES (1, 'Spring news', 'Newsletter');
INSERT INTO RENBELIX_Html (htmlId, timeCreated, createdByUserId, title, data, url) VALUES (1, NOW() - INTERVAL 1 DAY, 1, 'Spring is here',
    '<p>New shirts are in: <img src="~dbimage.axd?id=1" /></p>', '~Store/Category/Apparel/Shirts.aspx');
INSERT INTO RENBELIX_Email (toAddress, emailCampaignId, htmlId, created) VALUES ('reader@example.com', 1, 1, NOW());

-- A new product file for the bulk import: a header, a product with an image of this store and an attribute row,
-- and a second product (tab-separated, 19 columns).
INSERT INTO RENBELIX_BulkImport (data, created) VALUES (CONCAT_WS(CHAR(10),
    CONCAT_WS(CHAR(9), 'Category', 'Name', 'SKU', 'Description', 'Quantity', 'Price', 'Manufacturer', 'Weight', 'Images', 'Attribute',
        'Value', 'Attribute image', 'Price adjustment', 'Attribute quantity', 'Retail price', 'Sale price', 'Cost', 'Column 17', 'Column 18'),
    CONCAT_WS(CHAR(9), 'Home:Kitchen', 'Tea Towel', 'TOWEL-001', 'A cotton tea towel.', '40', '6.50', 'Acme Apparel', '0.2',
        'http://127.0.0.1:8080/dbimage.axd?id=1', '', '', '', '', '', '8.00', '', '3.00', '', ''),
    CONCAT_WS(CHAR(9), '', '', '', '', '', '', '', '', '', 'Color', 'White', '', '0', '25', '', '', '', '', ''),
    CONCAT_WS(CHAR(9), 'Home:Garden', 'Watering Can', 'CAN-001', 'A steel watering can.', '10', '18.00', 'Garden Goods', '1.5', '', '',
        '', '', '', '', '', '15.00', '9.00', '', '')), NOW());
