-- Creates the store database $(DatabaseName) (MariaDB's dialect; run by sqlcmd with the variables DatabaseName,
-- PrimaryFilePhysicalName, PrimaryLogFilePhysicalName and DBDataPath): tables, stored procedures, lookup rows.
CREATE DATABASE `$(DatabaseName)` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
USE `$(DatabaseName)`;

-- Templates
CREATE TABLE RENBELIX_Template (
    templateId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(150) NOT NULL UNIQUE,
    template LONGTEXT NOT NULL,
    timeUpdated DATETIME NOT NULL,
    DisplayName VARCHAR(150) NULL
);

-- Measures
CREATE TABLE RENBELIX_Measure_Dimension (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    measure VARCHAR(50) NOT NULL UNIQUE,
    sortOrder INT NOT NULL
);

-- Lookups
CREATE TABLE RENBELIX_Country_lkp (
    countryId INT PRIMARY KEY,
    name VARCHAR(100) NOT NULL,
    codeISO3166 CHAR(2) NOT NULL UNIQUE,
    sortOrder INT NOT NULL
);

CREATE TABLE RENBELIX_OrderStatus_lkp (
    orderStatusId INT PRIMARY KEY,
    name VARCHAR(100) NOT NULL
);

CREATE TABLE RENBELIX_CheckoutPaymentType_lkp (
    checkoutPaymentTypeId INT PRIMARY KEY,
    type VARCHAR(50) NOT NULL
);

CREATE TABLE RENBELIX_CreditCard_Type_lkp (
    creditCardTypeId INT PRIMARY KEY,
    type VARCHAR(50) NOT NULL,
    shortType VARCHAR(10) NOT NULL,
    enabled BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE RENBELIX_ShipCarrier_lkp (
    carrierId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(100) NOT NULL,
    trackingUrlFormat VARCHAR(500) NOT NULL
);

CREATE TABLE RENBELIX_ShipType_lkp (
    shipTypeId INT PRIMARY KEY,
    type VARCHAR(100) NOT NULL,
    isDownloadable BOOLEAN NOT NULL
);

CREATE TABLE RENBELIX_Referral_lkp (
    referralId INT AUTO_INCREMENT PRIMARY KEY,
    source VARCHAR(100) NOT NULL,
    sortOrder INT NOT NULL
);

CREATE TABLE RENBELIX_OrderPipeline_Processor (
    orderPipelineProcessorId INT PRIMARY KEY,
    name VARCHAR(100) NOT NULL UNIQUE,
    orderStatusIdSource INT NOT NULL,
    isDownloadBypass BOOLEAN NOT NULL,
    isWebDriven BOOLEAN NOT NULL,
    displayName VARCHAR(100) NOT NULL
);

-- Catalogue
CREATE TABLE RENBELIX_Product_Status_lkp (statusId INT PRIMARY KEY, status VARCHAR(50) NOT NULL);
CREATE TABLE RENBELIX_ProductType_lkp (productTypeId INT PRIMARY KEY, productType VARCHAR(50) NOT NULL);
CREATE TABLE RENBELIX_TaxType_lkp (taxTypeId INT PRIMARY KEY, type VARCHAR(50) NOT NULL, isExempt BOOLEAN NOT NULL);
CREATE TABLE RENBELIX_Ship_Estimate_lkp (
    shipEstimateId INT AUTO_INCREMENT PRIMARY KEY,
    estimate VARCHAR(150) NOT NULL,
    leadTimeDays INT NULL
);
CREATE TABLE RENBELIX_Measure_Weight (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    measure VARCHAR(50) NOT NULL UNIQUE,
    sortOrder INT NOT NULL
);

CREATE TABLE RENBELIX_Image (
    imageId INT AUTO_INCREMENT PRIMARY KEY,
    bits LONGBLOB NOT NULL,
    mime VARCHAR(100) NOT NULL,
    timeUpdated DATETIME NOT NULL
);

CREATE TABLE RENBELIX_Manufacturer (
    manufacturerId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(150) NOT NULL UNIQUE,
    url VARCHAR(500) NULL,
    imageId INT NULL
);

CREATE TABLE RENBELIX_Category (
    categoryId INT AUTO_INCREMENT PRIMARY KEY,
    parentCategoryId INT NULL,
    name VARCHAR(150) NOT NULL,
    description LONGTEXT NULL,
    fullPath VARCHAR(1000) NOT NULL,
    sortOrder INT NOT NULL DEFAULT 0,
    productCount INT NOT NULL DEFAULT 0
);

CREATE TABLE RENBELIX_Product (
    productId INT AUTO_INCREMENT PRIMARY KEY,
    sku VARCHAR(100) NOT NULL UNIQUE,
    productName VARCHAR(256) NOT NULL,
    shortDescription LONGTEXT NULL,
    quantity INT NULL,
    price DECIMAL(19,4) NOT NULL,
    retailPrice DECIMAL(19,4) NULL,
    salePrice DECIMAL(19,4) NULL,
    cost DECIMAL(19,4) NULL,
    manufacturerId INT NOT NULL,
    manufacturerSKU VARCHAR(100) NULL,
    statusId INT NOT NULL,
    productTypeId INT NOT NULL,
    shipTypeId INT NOT NULL,
    shipEstimateId INT NOT NULL,
    taxTypeId INT NOT NULL,
    weight DECIMAL(19,4) NULL,
    weightMeasureId INT NULL,
    length DECIMAL(19,4) NULL,
    height DECIMAL(19,4) NULL,
    width DECIMAL(19,4) NULL,
    dimensionMeasureId INT NULL,
    sortOrder INT NOT NULL DEFAULT 0,
    timeCreated DATETIME NOT NULL,
    showIfOutofStock BOOLEAN NOT NULL DEFAULT TRUE,
    defaultImageId INT NULL,
    useAttributeImageInCart BOOLEAN NOT NULL DEFAULT FALSE,
    soldCount INT NOT NULL DEFAULT 0,
    billingCycle INT NULL,
    activeIndex INT NOT NULL DEFAULT 0,
    FULLTEXT KEY (sku, productName, shortDescription)
);

-- Products bought in the same orders, and the users' visits
CREATE TABLE RENBELIX_Product_AlsoBought (
    productId INT NOT NULL,
    alsoBoughtProductId INT NOT NULL,
    orderCount INT NOT NULL,
    PRIMARY KEY (productId, alsoBoughtProductId)
);

CREATE TABLE RENBELIX_UserTrack (
    userTrackId INT AUTO_INCREMENT PRIMARY KEY,
    userName VARCHAR(256) NOT NULL,
    url VARCHAR(1000) NOT NULL,
    created DATETIME NOT NULL
);

-- Uploaded product files for the bulk import
CREATE TABLE RENBELIX_BulkImport (
    bulkImportId INT AUTO_INCREMENT PRIMARY KEY,
    data LONGTEXT NOT NULL,
    created DATETIME NOT NULL,
    completed DATETIME NULL,
    total INT NULL,
    successful INT NULL,
    log LONGTEXT NULL
);

-- Mail campaigns, the posts they carry and the queued e-mails
CREATE TABLE RENBELIX_EmailCampaign (
    emailCampaignId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(150) NOT NULL,
    templateName VARCHAR(150) NOT NULL
);

CREATE TABLE RENBELIX_Html (
    htmlId INT AUTO_INCREMENT PRIMARY KEY,
    timeCreated DATETIME NOT NULL,
    createdByUserId INT NOT NULL,
    title VARCHAR(256) NOT NULL,
    data LONGTEXT NOT NULL,
    url VARCHAR(500) NOT NULL
);

CREATE TABLE RENBELIX_Email (
    emailId INT AUTO_INCREMENT PRIMARY KEY,
    toAddress VARCHAR(256) NOT NULL,
    templateName VARCHAR(150) NULL,
    emailCampaignId INT NULL,
    htmlId INT NULL,
    created DATETIME NOT NULL,
    sent DATETIME NULL
);

CREATE TABLE RENBELIX_Product_Review_Status_lkp (productReviewStatusId INT PRIMARY KEY, status VARCHAR(50) NOT NULL);

CREATE TABLE RENBELIX_Product_Review (
    productReviewId INT AUTO_INCREMENT PRIMARY KEY,
    productId INT NOT NULL,
    userId INT NOT NULL,
    productReviewStatusId INT NOT NULL,
    rating INT NOT NULL,
    nickname VARCHAR(100) NULL,
    title VARCHAR(256) NULL,
    comments LONGTEXT NOT NULL,
    created DATETIME NOT NULL
);

CREATE TABLE RENBELIX_Product_Category (
    productId INT NOT NULL,
    categoryId INT NOT NULL,
    isFeatured BOOLEAN NOT NULL DEFAULT FALSE,
    featuredSortOrder INT NOT NULL DEFAULT 0,
    PRIMARY KEY (productId, categoryId)
);

CREATE TABLE RENBELIX_Product_Image (
    productId INT NOT NULL,
    imageId INT NOT NULL,
    imageTitle VARCHAR(256) NULL,
    sortOrder INT NOT NULL DEFAULT 0,
    PRIMARY KEY (productId, imageId)
);

CREATE TABLE RENBELIX_Product_Descriptor (
    descriptorId INT AUTO_INCREMENT PRIMARY KEY,
    productId INT NOT NULL,
    title VARCHAR(256) NOT NULL,
    descriptor LONGTEXT NOT NULL,
    isBulletedList BOOLEAN NOT NULL DEFAULT FALSE,
    sortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE RENBELIX_Attribute (
    attributeId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(100) NOT NULL UNIQUE,
    isRequired BOOLEAN NOT NULL DEFAULT TRUE,
    displayName VARCHAR(100) NULL,
    selectionTypeId INT NOT NULL DEFAULT 1,
    sortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE RENBELIX_Product_Attribute (
    productAttributeId INT AUTO_INCREMENT PRIMARY KEY,
    productId INT NOT NULL,
    attributeId INT NOT NULL,
    sortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE RENBELIX_Product_Attribute_Value (
    productAttributeValueId INT AUTO_INCREMENT PRIMARY KEY,
    productAttributeId INT NOT NULL,
    value VARCHAR(150) NOT NULL,
    priceAdjustment DECIMAL(19,4) NOT NULL DEFAULT 0,
    quantity INT NULL,
    imageId INT NULL,
    sortOrder INT NOT NULL DEFAULT 0
);

-- Carts
CREATE TABLE RENBELIX_Cart (
    cartId INT AUTO_INCREMENT PRIMARY KEY,
    userName VARCHAR(256) NOT NULL UNIQUE,
    promoCodes VARCHAR(500) NULL,
    timeUpdated DATETIME NOT NULL
);

CREATE TABLE RENBELIX_Cart_Item (
    cartItemId INT AUTO_INCREMENT PRIMARY KEY,
    cartId INT NOT NULL,
    productId INT NOT NULL,
    attributeValueIds VARCHAR(500) NULL,
    quantity INT NOT NULL,
    customField LONGTEXT NULL
);

-- Users and their addresses and cards
CREATE TABLE RENBELIX_User (
    userId INT AUTO_INCREMENT PRIMARY KEY,
    userName VARCHAR(256) NOT NULL UNIQUE,
    email VARCHAR(256) NULL,
    created DATETIME NOT NULL,
    newsLetter BOOLEAN NOT NULL DEFAULT FALSE,
    referralId INT NULL,
    otherReferralSource VARCHAR(256) NULL,
    billingAddressId INT NULL,
    userAlias VARCHAR(100) NULL
);

CREATE TABLE RENBELIX_Address (
    addressId INT AUTO_INCREMENT PRIMARY KEY,
    userId INT NULL,
    isBilling BOOLEAN NOT NULL DEFAULT FALSE,
    isDefaultShipping BOOLEAN NOT NULL DEFAULT FALSE,
    firstName VARCHAR(100) NULL,
    lastName VARCHAR(100) NULL,
    companyName VARCHAR(200) NULL,
    address VARCHAR(200) NULL,
    address2 VARCHAR(200) NULL,
    city VARCHAR(100) NULL,
    state VARCHAR(100) NULL,
    zipcode VARCHAR(20) NULL,
    countryId INT NOT NULL,
    phone VARCHAR(50) NULL,
    phoneExt VARCHAR(20) NULL
);

CREATE TABLE RENBELIX_CreditCard (
    creditCardId INT AUTO_INCREMENT PRIMARY KEY,
    userId INT NULL,
    orderId INT NULL,
    creditCardTypeId INT NOT NULL,
    cardNumber VARCHAR(500) NOT NULL,
    cardholderName VARCHAR(200) NOT NULL,
    expireYear VARCHAR(4) NOT NULL,
    expireMonth VARCHAR(2) NOT NULL,
    cvv2 VARCHAR(10) NOT NULL,
    phone VARCHAR(50) NULL,
    created DATETIME NOT NULL,
    isDefault BOOLEAN NOT NULL DEFAULT FALSE,
    isCleanedUp BOOLEAN NOT NULL DEFAULT FALSE
);

CREATE TABLE RENBELIX_Role (
    roleId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(256) NOT NULL UNIQUE,
    discountRate DECIMAL(9,4) NOT NULL DEFAULT 0,
    minOrderAmount DECIMAL(19,4) NOT NULL DEFAULT 0
);

-- Stored files
CREATE TABLE RENBELIX_File (
    fileId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(256) NOT NULL UNIQUE,
    bits LONGBLOB NOT NULL,
    mime VARCHAR(100) NOT NULL,
    timeUpdated DATETIME NOT NULL
);

CREATE TABLE RENBELIX_Binary (
    binaryId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(256) NOT NULL,
    data LONGBLOB NOT NULL,
    timeUpdated DATETIME NOT NULL
);

-- Scheduled tasks: when each last ran
CREATE TABLE RENBELIX_Task (
    taskName VARCHAR(150) PRIMARY KEY,
    lastRun DATETIME NOT NULL
);

-- Orders
CREATE TABLE RENBELIX_Order (
    orderId INT AUTO_INCREMENT PRIMARY KEY,
    orderNumber VARCHAR(50) NULL UNIQUE,
    userId INT NOT NULL,
    created DATETIME NOT NULL,
    orderStatusId INT NOT NULL,
    shippingMethod VARCHAR(150) NOT NULL,
    email VARCHAR(256) NOT NULL,
    userIp VARCHAR(50) NOT NULL,
    specialInstructions LONGTEXT NULL,
    customField LONGTEXT NULL,
    orderPipeline VARCHAR(50) NULL DEFAULT 'Default',
    parentOrderId INT NULL,
    shippingAddressId INT NOT NULL,
    billingAddressId INT NOT NULL,
    checkoutPaymentTypeId INT NOT NULL,
    discountRate DECIMAL(9,4) NOT NULL DEFAULT 0,
    FULLTEXT KEY (orderNumber, email, shippingMethod)
);

CREATE TABLE RENBELIX_ShipTracking (
    shipTrackingId INT AUTO_INCREMENT PRIMARY KEY,
    carrierId INT NOT NULL,
    trackingNumber VARCHAR(100) NOT NULL,
    shipDate DATETIME NOT NULL
);

CREATE TABLE RENBELIX_Order_Item (
    orderItemId INT AUTO_INCREMENT PRIMARY KEY,
    orderId INT NOT NULL,
    productId INT NOT NULL,
    sku VARCHAR(100) NOT NULL,
    productName VARCHAR(256) NOT NULL,
    productTypeId INT NOT NULL,
    imageId INT NULL,
    shipEstimate VARCHAR(150) NULL,
    quantity INT NOT NULL,
    price DECIMAL(19,4) NOT NULL,
    originalPrice DECIMAL(19,4) NOT NULL,
    customField LONGTEXT NULL,
    attributeValueIds VARCHAR(500) NULL,
    attributes LONGTEXT NULL,
    shipTrackingId INT NULL,
    billingCycle INT NULL,
    nextBillingDate DATETIME NULL
);

-- Gift certificates issued for gift-certificate items
CREATE TABLE RENBELIX_GiftCertificate (
    giftCertificateId INT AUTO_INCREMENT PRIMARY KEY,
    orderItemId INT NOT NULL,
    code VARCHAR(50) NOT NULL UNIQUE,
    amount DECIMAL(19,4) NOT NULL,
    note LONGTEXT NULL,
    created DATETIME NOT NULL
);

CREATE TABLE RENBELIX_Order_Total (
    orderTotalId INT AUTO_INCREMENT PRIMARY KEY,
    orderId INT NOT NULL,
    name VARCHAR(100) NOT NULL,
    note VARCHAR(256) NULL,
    amount DECIMAL(19,4) NOT NULL,
    sortOrder INT NOT NULL
);

CREATE TABLE RENBELIX_Order_Note (
    orderNoteId INT AUTO_INCREMENT PRIMARY KEY,
    orderId INT NOT NULL,
    note LONGTEXT NOT NULL,
    created DATETIME NOT NULL
);

CREATE TABLE RENBELIX_PaymentTransaction (
    transactionId INT AUTO_INCREMENT PRIMARY KEY,
    orderId INT NOT NULL,
    paymentGatewayTypeId INT NOT NULL,
    paymentTransactionTypeId INT NOT NULL,
    transactionDate DATETIME NOT NULL,
    amount DECIMAL(19,4) NOT NULL,
    response LONGTEXT NULL,
    authorizationCode VARCHAR(200) NULL,
    avs VARCHAR(50) NULL,
    cvv VARCHAR(50) NULL,
    success BOOLEAN NOT NULL,
    error LONGTEXT NULL,
    debug LONGTEXT NULL
);

-- Content blocks (reached through LINQ to SQL)
CREATE TABLE RENBELIX_Block_Type_lkp (
    blockTypeId INT AUTO_INCREMENT PRIMARY KEY,
    type VARCHAR(150) NULL,
    virtualPath VARCHAR(256) NULL
);

CREATE TABLE RENBELIX_Block (
    blockId INT AUTO_INCREMENT PRIMARY KEY,
    blockTypeId INT NOT NULL,
    data LONGTEXT NULL,
    name VARCHAR(256) NULL,
    headerData LONGTEXT NULL,
    conditions LONGTEXT NULL
);

CREATE TABLE RENBELIX_Block_Reference (
    BlockId INT PRIMARY KEY,
    Name VARCHAR(256) NOT NULL,
    RefCount INT NOT NULL
);

CREATE TABLE RENBELIX_BlockContainer_Template (
    BlockContainerTemplateId INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(256) NULL,
    TemplateContent LONGTEXT NULL
);

CREATE TABLE RENBELIX_Block_Type_Group (
    BlockTypeGroupId INT AUTO_INCREMENT PRIMARY KEY,
    GroupName VARCHAR(256) NULL
);

CREATE TABLE RENBELIX_Block_Type_Group_Block_Type_Map (
    BlockTypeGroupId INT NOT NULL,
    BlockTypeId INT NOT NULL,
    SortOrder INT NOT NULL,
    PRIMARY KEY (BlockTypeGroupId, BlockTypeId)
);

CREATE TABLE RENBELIX_Page (
    pageId INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(150) NULL,
    deletable BOOLEAN NOT NULL,
    blockId INT NULL
);

DELIMITER //

CREATE PROCEDURE RENBELIX_Template_GetTimeStampByName(IN name VARCHAR(150))
BEGIN
    SELECT t.name, t.timeUpdated FROM RENBELIX_Template t WHERE t.name = name;
END //

CREATE PROCEDURE RENBELIX_Template_GetByName(IN name VARCHAR(150))
BEGIN
    SELECT t.templateId, t.name, t.template, t.timeUpdated, t.DisplayName FROM RENBELIX_Template t WHERE t.name = name;
END //

CREATE PROCEDURE RENBELIX_Template_GetAll()
BEGIN
    SELECT t.templateId, t.name, t.template, t.timeUpdated, t.DisplayName FROM RENBELIX_Template t ORDER BY t.name;
END //

CREATE PROCEDURE RENBELIX_Template_Add(IN name VARCHAR(150), IN template LONGTEXT)
BEGIN
    INSERT INTO RENBELIX_Template (name, template, timeUpdated) VALUES (name, template, NOW());
    SELECT LAST_INSERT_ID() AS templateId;
END //

CREATE PROCEDURE RENBELIX_Template_Update(IN name VARCHAR(150), IN template LONGTEXT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM RENBELIX_Template t WHERE t.name = name) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Template not found.';
    END IF;
    UPDATE RENBELIX_Template t SET t.template = template, t.timeUpdated = NOW() WHERE t.name = name;
END //

CREATE PROCEDURE RENBELIX_Template_Delete(IN name VARCHAR(150))
BEGIN
    DELETE t FROM RENBELIX_Template t WHERE t.name = name;
END //

CREATE PROCEDURE RENBELIX_Measure_Dimension_GetAll()
BEGIN
    SELECT m.Id, m.measure, m.sortOrder FROM RENBELIX_Measure_Dimension m ORDER BY m.sortOrder, m.measure;
END //

CREATE PROCEDURE RENBELIX_Measure_Dimension_Add(IN measureName VARCHAR(50), IN sortOrder INT)
BEGIN
    INSERT INTO RENBELIX_Measure_Dimension (measure, sortOrder) VALUES (measureName, sortOrder);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Measure_Dimension_Update(IN Id INT, IN measureName VARCHAR(50), IN sortOrder INT)
BEGIN
    UPDATE RENBELIX_Measure_Dimension m SET m.measure = measureName, m.sortOrder = sortOrder WHERE m.Id = Id;
END //

CREATE PROCEDURE RENBELIX_Measure_Dimension_Delete(IN Id INT)
BEGIN
    DELETE m FROM RENBELIX_Measure_Dimension m WHERE m.Id = Id;
END //

-- Packed strings: records are separated by ',', fields by ';'; a field "NULL" is null; %3B, %2C and %25 stand for
-- ';', ',' and '%' inside a field (Utils.EscapeSeparators, Utils.ToDBNullString).
CREATE FUNCTION RENBELIX_Count(list LONGTEXT, sep CHAR(1)) RETURNS INT DETERMINISTIC
    RETURN IF(list IS NULL OR list = '', 0, 1 + LENGTH(list) - LENGTH(REPLACE(list, sep, ''))) //

CREATE FUNCTION RENBELIX_Split(list LONGTEXT, sep CHAR(1), n INT) RETURNS LONGTEXT DETERMINISTIC
    RETURN IF(n > RENBELIX_Count(list, sep), NULL, SUBSTRING_INDEX(SUBSTRING_INDEX(list, sep, n), sep, -1)) //

CREATE FUNCTION RENBELIX_Field(record LONGTEXT, n INT) RETURNS LONGTEXT DETERMINISTIC
BEGIN
    DECLARE v LONGTEXT DEFAULT RENBELIX_Split(record, ';', n);
    RETURN IF(v IS NULL OR v = 'NULL', NULL, REPLACE(REPLACE(REPLACE(v, '%3B', ';'), '%2C', ','), '%25', '%'));
END //

-- The user of a name, created when missing.
CREATE PROCEDURE RENBELIX_User_Ensure(IN userName VARCHAR(256), IN email VARCHAR(256), OUT userId INT)
BEGIN
    SELECT u.userId INTO userId FROM RENBELIX_User u WHERE u.userName = userName;
    IF userId IS NULL THEN
        INSERT INTO RENBELIX_User (userName, email, created) VALUES (userName, email, NOW());
        SET userId = LAST_INSERT_ID();
    END IF;
END //

-- An address from its packed form (Order.ConvertAddressValues).
CREATE PROCEDURE RENBELIX_Address_AddPacked(IN userId INT, IN packed LONGTEXT, OUT addressId INT)
BEGIN
    INSERT INTO RENBELIX_Address (userId, firstName, lastName, companyName, address, address2, city, state, zipcode, countryId, phone, phoneExt)
    VALUES (userId, RENBELIX_Field(packed, 1), RENBELIX_Field(packed, 2), RENBELIX_Field(packed, 3), RENBELIX_Field(packed, 4),
        RENBELIX_Field(packed, 5), RENBELIX_Field(packed, 6), RENBELIX_Field(packed, 7), RENBELIX_Field(packed, 8),
        CAST(RENBELIX_Field(packed, 9) AS INT), RENBELIX_Field(packed, 10), RENBELIX_Field(packed, 11));
    SET addressId = LAST_INSERT_ID();
END //

-- The "name:value" list of attribute value ids ("1,5").
CREATE FUNCTION RENBELIX_AttributeText(valueIds VARCHAR(500)) RETURNS LONGTEXT READS SQL DATA
    RETURN (SELECT GROUP_CONCAT(CONCAT(a.name, ':', v.value) ORDER BY pa.sortOrder SEPARATOR ',')
        FROM RENBELIX_Product_Attribute_Value v
        JOIN RENBELIX_Product_Attribute pa ON pa.productAttributeId = v.productAttributeId
        JOIN RENBELIX_Attribute a ON a.attributeId = pa.attributeId
        WHERE FIND_IN_SET(v.productAttributeValueId, valueIds) > 0) //

-- Products: the result sets of Product.SetProductTableRelations for the ids in tmp_product_ids.
CREATE PROCEDURE RENBELIX_Product_Result(IN detail BOOLEAN)
BEGIN
    SELECT p.productId, p.sku, p.productName, p.shortDescription, p.quantity, p.price, p.retailPrice, p.salePrice, p.cost,
        p.manufacturerId, p.manufacturerSKU, p.statusId, p.productTypeId, p.shipTypeId, p.shipEstimateId, p.taxTypeId,
        p.weight, p.weightMeasureId, p.length, p.height, p.width, p.dimensionMeasureId, p.sortOrder, p.timeCreated,
        p.showIfOutofStock, p.defaultImageId, p.useAttributeImageInCart
    FROM RENBELIX_Product p JOIN tmp_product_ids t ON t.productId = p.productId ORDER BY t.position;
    SELECT m.manufacturerId, m.name, m.url, m.imageId FROM RENBELIX_Manufacturer m;
    SELECT s.statusId, s.status FROM RENBELIX_Product_Status_lkp s;
    SELECT t.productTypeId, t.productType FROM RENBELIX_ProductType_lkp t;
    SELECT t.shipTypeId, t.type, t.isDownloadable FROM RENBELIX_ShipType_lkp t;
    SELECT e.shipEstimateId, e.estimate, e.leadTimeDays FROM RENBELIX_Ship_Estimate_lkp e;
    SELECT t.taxTypeId, t.type, t.isExempt FROM RENBELIX_TaxType_lkp t;
    SELECT m.Id, m.measure, m.sortOrder FROM RENBELIX_Measure_Weight m;
    SELECT m.Id, m.measure, m.sortOrder FROM RENBELIX_Measure_Dimension m;
    IF detail THEN
        SELECT i.productId, i.imageId, i.imageTitle FROM RENBELIX_Product_Image i
            JOIN tmp_product_ids t ON t.productId = i.productId ORDER BY i.productId, i.sortOrder;
        SELECT pa.productAttributeId, pa.productId, pa.attributeId FROM RENBELIX_Product_Attribute pa
            JOIN tmp_product_ids t ON t.productId = pa.productId ORDER BY pa.productId, pa.sortOrder;
        SELECT v.productAttributeValueId, v.productAttributeId, v.value, v.priceAdjustment, v.quantity, v.imageId
            FROM RENBELIX_Product_Attribute_Value v JOIN RENBELIX_Product_Attribute pa ON pa.productAttributeId = v.productAttributeId
            JOIN tmp_product_ids t ON t.productId = pa.productId ORDER BY v.productAttributeId, v.sortOrder;
        SELECT a.attributeId, a.name, a.isRequired FROM RENBELIX_Attribute a;
        SELECT d.descriptorId, d.productId, d.title, d.descriptor, d.isBulletedList, d.sortOrder FROM RENBELIX_Product_Descriptor d
            JOIN tmp_product_ids t ON t.productId = d.productId ORDER BY d.productId, d.sortOrder;
    END IF;
END //

CREATE PROCEDURE RENBELIX_Product_Ids()
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_product_ids;
    CREATE TEMPORARY TABLE tmp_product_ids (position INT AUTO_INCREMENT PRIMARY KEY, productId INT NOT NULL);
END //

CREATE PROCEDURE RENBELIX_Product_GetDetailByProductSKU(IN sku VARCHAR(100))
BEGIN
    CALL RENBELIX_Product_Ids();
    INSERT INTO tmp_product_ids (productId) SELECT p.productId FROM RENBELIX_Product p WHERE p.sku = sku;
    CALL RENBELIX_Product_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Product_GetDetailByProductId(IN productId INT)
BEGIN
    CALL RENBELIX_Product_Ids();
    INSERT INTO tmp_product_ids (productId) SELECT p.productId FROM RENBELIX_Product p WHERE p.productId = productId;
    CALL RENBELIX_Product_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Product_GetProducts(IN productIds LONGTEXT)
BEGIN
    CALL RENBELIX_Product_Ids();
    INSERT INTO tmp_product_ids (productId) SELECT p.productId FROM RENBELIX_Product p
        WHERE FIND_IN_SET(p.productId, productIds) > 0 ORDER BY FIND_IN_SET(p.productId, productIds);
    CALL RENBELIX_Product_Result(FALSE);
END //

CREATE PROCEDURE RENBELIX_Product_Delete(IN productId INT)
BEGIN
    DELETE v FROM RENBELIX_Product_Attribute_Value v JOIN RENBELIX_Product_Attribute pa ON pa.productAttributeId = v.productAttributeId
        WHERE pa.productId = productId;
    DELETE pa FROM RENBELIX_Product_Attribute pa WHERE pa.productId = productId;
    DELETE d FROM RENBELIX_Product_Descriptor d WHERE d.productId = productId;
    DELETE i FROM RENBELIX_Product_Image i WHERE i.productId = productId;
    DELETE c FROM RENBELIX_Product_Category c WHERE c.productId = productId;
    DELETE ci FROM RENBELIX_Cart_Item ci WHERE ci.productId = productId;
    DELETE p FROM RENBELIX_Product p WHERE p.productId = productId;
END //

-- Carts
CREATE PROCEDURE RENBELIX_Cart_Get(IN userName VARCHAR(256))
BEGIN
    DECLARE id INT;
    SELECT c.cartId INTO id FROM RENBELIX_Cart c WHERE c.userName = userName;
    CALL RENBELIX_Product_Ids();
    INSERT INTO tmp_product_ids (productId) SELECT DISTINCT i.productId FROM RENBELIX_Cart_Item i WHERE i.cartId = id;
    SELECT c.cartId, c.userName, c.promoCodes FROM RENBELIX_Cart c WHERE c.cartId = id;
    SELECT i.cartItemId, i.cartId, i.productId, COALESCE(i.attributeValueIds, '') AS attributeValueIds, i.quantity, i.customField
        FROM RENBELIX_Cart_Item i WHERE i.cartId = id ORDER BY i.cartItemId;
    CALL RENBELIX_Product_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_CartItem_Get(IN cartItemId INT)
BEGIN
    CALL RENBELIX_Product_Ids();
    INSERT INTO tmp_product_ids (productId) SELECT i.productId FROM RENBELIX_Cart_Item i WHERE i.cartItemId = cartItemId;
    SELECT i.cartItemId, i.cartId, i.productId, COALESCE(i.attributeValueIds, '') AS attributeValueIds, i.quantity, i.customField
        FROM RENBELIX_Cart_Item i WHERE i.cartItemId = cartItemId;
    CALL RENBELIX_Product_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Cart_AddItem(IN userName VARCHAR(256), IN productId INT, IN attributeValueIds VARCHAR(500), IN quantity INT, IN customField LONGTEXT)
BEGIN
    DECLARE id INT;
    DECLARE itemId INT;
    SELECT c.cartId INTO id FROM RENBELIX_Cart c WHERE c.userName = userName;
    IF id IS NULL THEN
        INSERT INTO RENBELIX_Cart (userName, timeUpdated) VALUES (userName, NOW());
        SET id = LAST_INSERT_ID();
    END IF;
    -- The same product with the same choices adds to the existing line.
    SELECT i.cartItemId INTO itemId FROM RENBELIX_Cart_Item i WHERE i.cartId = id AND i.productId = productId
        AND COALESCE(i.attributeValueIds, '') = COALESCE(attributeValueIds, '') AND i.customField IS NULL AND customField IS NULL LIMIT 1;
    IF itemId IS NULL THEN
        INSERT INTO RENBELIX_Cart_Item (cartId, productId, attributeValueIds, quantity, customField)
            VALUES (id, productId, attributeValueIds, quantity, customField);
        SET itemId = LAST_INSERT_ID();
    ELSE
        UPDATE RENBELIX_Cart_Item i SET i.quantity = i.quantity + quantity WHERE i.cartItemId = itemId;
    END IF;
    UPDATE RENBELIX_Cart c SET c.timeUpdated = NOW() WHERE c.cartId = id;
    SELECT itemId;
END //

CREATE PROCEDURE RENBELIX_Cart_DeleteItem(IN cartItemId INT)
BEGIN
    DELETE i FROM RENBELIX_Cart_Item i WHERE i.cartItemId = cartItemId;
END //

-- "cartItemId;quantity" records; a quantity of 0 or less removes the item.
CREATE PROCEDURE RENBELIX_Cart_UpdateItems(IN items LONGTEXT)
BEGIN
    DECLARE n INT DEFAULT 1;
    DECLARE record LONGTEXT;
    WHILE n <= RENBELIX_Count(items, ',') DO
        SET record = RENBELIX_Split(items, ',', n);
        IF CAST(RENBELIX_Field(record, 2) AS INT) > 0 THEN
            UPDATE RENBELIX_Cart_Item i SET i.quantity = CAST(RENBELIX_Field(record, 2) AS INT) WHERE i.cartItemId = CAST(RENBELIX_Field(record, 1) AS INT);
        ELSE
            DELETE i FROM RENBELIX_Cart_Item i WHERE i.cartItemId = CAST(RENBELIX_Field(record, 1) AS INT);
        END IF;
        SET n = n + 1;
    END WHILE;
END //

CREATE PROCEDURE RENBELIX_Cart_Migrate(IN fromUserName VARCHAR(256), IN toUserName VARCHAR(256))
BEGIN
    DECLARE fromId INT;
    DECLARE toId INT;
    SELECT c.cartId INTO fromId FROM RENBELIX_Cart c WHERE c.userName = fromUserName;
    SELECT c.cartId INTO toId FROM RENBELIX_Cart c WHERE c.userName = toUserName;
    IF fromId IS NOT NULL THEN
        IF toId IS NULL THEN
            UPDATE RENBELIX_Cart c SET c.userName = toUserName, c.timeUpdated = NOW() WHERE c.cartId = fromId;
        ELSE
            UPDATE RENBELIX_Cart_Item i SET i.cartId = toId WHERE i.cartId = fromId;
            DELETE c FROM RENBELIX_Cart c WHERE c.cartId = fromId;
        END IF;
    END IF;
END //

-- Orders: the result sets of Order.SetOrderDBRelations for the ids in tmp_order_ids.
CREATE PROCEDURE RENBELIX_Order_Ids()
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_order_ids;
    CREATE TEMPORARY TABLE tmp_order_ids (position INT AUTO_INCREMENT PRIMARY KEY, orderId INT NOT NULL);
END //

CREATE PROCEDURE RENBELIX_Order_Result(IN detail BOOLEAN)
BEGIN
    SELECT o.orderId, o.orderNumber, o.userId, o.created, o.orderStatusId, o.shippingMethod, o.email, o.userIp,
        o.specialInstructions, o.customField, o.orderPipeline, o.parentOrderId, o.shippingAddressId, o.billingAddressId,
        o.checkoutPaymentTypeId
    FROM RENBELIX_Order o JOIN tmp_order_ids t ON t.orderId = o.orderId ORDER BY t.position;
    SELECT s.orderStatusId, s.name FROM RENBELIX_OrderStatus_lkp s;
    SELECT ot.orderTotalId, ot.orderId, ot.name, ot.note, ot.amount, ot.sortOrder FROM RENBELIX_Order_Total ot
        JOIN tmp_order_ids t ON t.orderId = ot.orderId ORDER BY ot.orderId, ot.sortOrder;
    SELECT a.addressId, a.firstName, a.lastName, a.companyName, a.address, a.address2, a.city, a.state, a.zipcode,
        a.countryId, a.phone, a.phoneExt
    FROM RENBELIX_Address a WHERE a.addressId IN (SELECT o.shippingAddressId FROM RENBELIX_Order o
        JOIN tmp_order_ids t ON t.orderId = o.orderId) OR a.addressId IN (SELECT o.billingAddressId FROM RENBELIX_Order o
        WHERE o.orderId IN (SELECT t.orderId FROM tmp_order_ids t));
    SELECT c.countryId, c.name, c.codeISO3166, c.sortOrder FROM RENBELIX_Country_lkp c;
    SELECT p.checkoutPaymentTypeId, p.type FROM RENBELIX_CheckoutPaymentType_lkp p;
    IF detail THEN
        SELECT i.orderItemId, i.orderId, i.productId, i.imageId, i.quantity, i.sku, i.productName, i.productTypeId,
            i.shipEstimate, i.price, i.originalPrice, i.customField, o.userId, i.attributes, i.shipTrackingId, i.billingCycle,
            i.nextBillingDate
        FROM RENBELIX_Order_Item i JOIN RENBELIX_Order o ON o.orderId = i.orderId
        JOIN tmp_order_ids t ON t.orderId = i.orderId ORDER BY i.orderId, i.orderItemId;
        SELECT st.shipTrackingId, st.carrierId, st.trackingNumber, st.shipDate FROM RENBELIX_ShipTracking st
            WHERE st.shipTrackingId IN (SELECT i.shipTrackingId FROM RENBELIX_Order_Item i JOIN tmp_order_ids t ON t.orderId = i.orderId);
        SELECT c.carrierId, c.name, c.trackingUrlFormat FROM RENBELIX_ShipCarrier_lkp c;
        SELECT n.orderNoteId, n.orderId, n.note, n.created FROM RENBELIX_Order_Note n
            JOIN tmp_order_ids t ON t.orderId = n.orderId ORDER BY n.orderId, n.created, n.orderNoteId;
        SELECT p.transactionId, p.orderId, p.paymentGatewayTypeId, p.paymentTransactionTypeId, p.transactionDate, p.amount,
            p.response, p.authorizationCode, p.avs, p.cvv, p.success, p.error, p.debug
        FROM RENBELIX_PaymentTransaction p JOIN tmp_order_ids t ON t.orderId = p.orderId ORDER BY p.orderId, p.transactionId;
        SELECT c.creditCardId, c.orderId, c.creditCardTypeId, c.cardNumber, c.cardholderName, c.expireYear, c.expireMonth,
            c.cvv2, c.phone
        FROM RENBELIX_CreditCard c JOIN tmp_order_ids t ON t.orderId = c.orderId;
        SELECT t.creditCardTypeId, t.type, t.shortType, t.enabled FROM RENBELIX_CreditCard_Type_lkp t;
    END IF;
END //

CREATE PROCEDURE RENBELIX_Order_Get(IN orderId INT, IN userName VARCHAR(256))
BEGIN
    CALL RENBELIX_Order_Ids();
    INSERT INTO tmp_order_ids (orderId) SELECT o.orderId FROM RENBELIX_Order o JOIN RENBELIX_User u ON u.userId = o.userId
        WHERE o.orderId = orderId AND (userName IS NULL OR u.userName = userName);
    CALL RENBELIX_Order_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Order_GetByOrderNumber(IN orderNumber VARCHAR(50), IN userName VARCHAR(256))
BEGIN
    CALL RENBELIX_Order_Ids();
    INSERT INTO tmp_order_ids (orderId) SELECT o.orderId FROM RENBELIX_Order o JOIN RENBELIX_User u ON u.userId = o.userId
        WHERE o.orderNumber = orderNumber AND (userName IS NULL OR u.userName = userName);
    CALL RENBELIX_Order_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Order_GetByCustomField(IN customField VARCHAR(500))
BEGIN
    CALL RENBELIX_Order_Ids();
    INSERT INTO tmp_order_ids (orderId) SELECT o.orderId FROM RENBELIX_Order o WHERE o.customField = customField ORDER BY o.orderId;
    CALL RENBELIX_Order_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Order_GetLastOrder(IN userName VARCHAR(256))
BEGIN
    CALL RENBELIX_Order_Ids();
    INSERT INTO tmp_order_ids (orderId) SELECT o.orderId FROM RENBELIX_Order o JOIN RENBELIX_User u ON u.userId = o.userId
        WHERE u.userName = userName ORDER BY o.created DESC, o.orderId DESC LIMIT 1;
    CALL RENBELIX_Order_Result(TRUE);
END //

CREATE PROCEDURE RENBELIX_Order_SearchByStatus(IN orderStatusId INT)
BEGIN
    CALL RENBELIX_Order_Ids();
    INSERT INTO tmp_order_ids (orderId) SELECT o.orderId FROM RENBELIX_Order o WHERE o.orderStatusId = orderStatusId ORDER BY o.orderId;
    CALL RENBELIX_Order_Result(TRUE);
END //

-- One page of the orders matching a condition, sorted by a known column (newest first by default).
CREATE PROCEDURE RENBELIX_Order_Page(IN condition_ LONGTEXT, IN rowsPerPage INT, IN rowIndex INT, IN orderBy VARCHAR(50), IN asc_ BOOLEAN, OUT total INT)
BEGIN
    DECLARE sortColumn VARCHAR(50) DEFAULT CASE LOWER(COALESCE(orderBy, ''))
        WHEN 'ordernumber' THEN 'o.orderId' WHEN 'email' THEN 'o.email' WHEN 'shippingmethod' THEN 'o.shippingMethod'
        WHEN 'orderstatusid' THEN 'o.orderStatusId' WHEN 'status' THEN 'o.orderStatusId' ELSE 'o.created' END;
    CALL RENBELIX_Order_Ids();
    SET @sql = CONCAT('SELECT COUNT(*) INTO @total FROM RENBELIX_Order o JOIN RENBELIX_User u ON u.userId = o.userId WHERE ', condition_);
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SET total = @total;
    SET @sql = CONCAT('INSERT INTO tmp_order_ids (orderId) SELECT o.orderId FROM RENBELIX_Order o JOIN RENBELIX_User u ON u.userId = o.userId WHERE ',
        condition_, ' ORDER BY ', sortColumn, IF(orderBy IS NULL OR asc_ = FALSE, ' DESC', ' ASC'), ', o.orderId DESC LIMIT ',
        GREATEST(COALESCE(rowIndex, 0), 0), ', ', GREATEST(COALESCE(rowsPerPage, 10), 0));
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    CALL RENBELIX_Order_Result(FALSE);
END //

CREATE PROCEDURE RENBELIX_Order_Search(IN keywords VARCHAR(500), IN `from` DATETIME, IN `to` DATETIME, IN orderStatusId INT,
    IN rowsPerPage INT, IN rowIndex INT, IN orderBy VARCHAR(50), IN `asc` BOOLEAN, OUT totalOrders INT)
BEGIN
    SET @keywords = keywords, @from = `from`, @to = `to`, @status = orderStatusId;
    CALL RENBELIX_Order_Page(CONCAT('o.created BETWEEN @from AND @to AND (@status IS NULL OR o.orderStatusId = @status)',
        ' AND (@keywords IS NULL OR MATCH(o.orderNumber, o.email, o.shippingMethod) AGAINST (@keywords IN BOOLEAN MODE))'),
        rowsPerPage, rowIndex, orderBy, `asc`, totalOrders);
END //

CREATE PROCEDURE RENBELIX_Order_GetSummary(IN userName VARCHAR(256), IN rowsPerPage INT, IN rowIndex INT, IN orderBy VARCHAR(50),
    IN `asc` BOOLEAN, OUT totalOrders INT)
BEGIN
    SET @userName = userName;
    CALL RENBELIX_Order_Page('u.userName = @userName', rowsPerPage, rowIndex, orderBy, `asc`, totalOrders);
END //

CREATE PROCEDURE RENBELIX_Order_GetByDateRangeAndStatusList(IN `from` DATETIME, IN `to` DATETIME, IN orderStatusIds VARCHAR(500),
    IN rowsPerPage INT, IN rowIndex INT, IN orderBy VARCHAR(50), IN `asc` BOOLEAN, OUT totalOrders INT)
BEGIN
    SET @from = `from`, @to = `to`, @statusIds = orderStatusIds;
    CALL RENBELIX_Order_Page('o.created BETWEEN @from AND @to AND FIND_IN_SET(o.orderStatusId, @statusIds) > 0',
        rowsPerPage, rowIndex, orderBy, `asc`, totalOrders);
END //

CREATE PROCEDURE RENBELIX_Order_SetStatus(IN orderId INT, IN orderStatusId INT, IN note LONGTEXT)
BEGIN
    UPDATE RENBELIX_Order o SET o.orderStatusId = orderStatusId WHERE o.orderId = orderId;
    IF note IS NOT NULL AND note <> '' THEN
        INSERT INTO RENBELIX_Order_Note (orderId, note, created) VALUES (orderId, note, NOW());
    END IF;
END //

CREATE PROCEDURE RENBELIX_Order_AddNote(IN orderId INT, IN note LONGTEXT, IN created DATETIME)
BEGIN
    INSERT INTO RENBELIX_Order_Note (orderId, note, created) VALUES (orderId, note, COALESCE(created, NOW()));
END //

CREATE PROCEDURE RENBELIX_Order_UpdateAddress(IN orderId INT, IN isBilling BOOLEAN, IN firstName VARCHAR(100), IN lastName VARCHAR(100),
    IN companyName VARCHAR(200), IN address VARCHAR(200), IN address2 VARCHAR(200), IN city VARCHAR(100), IN state VARCHAR(100),
    IN zipcode VARCHAR(20), IN countryId INT, IN phone VARCHAR(50), IN phoneExt VARCHAR(20))
BEGIN
    UPDATE RENBELIX_Address a JOIN RENBELIX_Order o ON a.addressId = IF(isBilling, o.billingAddressId, o.shippingAddressId)
    SET a.firstName = firstName, a.lastName = lastName, a.companyName = companyName, a.address = address, a.address2 = address2,
        a.city = city, a.state = state, a.zipcode = zipcode, a.countryId = countryId, a.phone = phone, a.phoneExt = phoneExt
    WHERE o.orderId = orderId;
END //

CREATE PROCEDURE RENBELIX_Order_MoveToUser(IN orderNumber VARCHAR(50), IN userName VARCHAR(256))
BEGIN
    DECLARE id INT;
    CALL RENBELIX_User_Ensure(userName, NULL, id);
    UPDATE RENBELIX_Order o SET o.userId = id WHERE o.orderNumber = orderNumber;
END //

CREATE PROCEDURE RENBELIX_Order_Delete(IN orderId INT)
BEGIN
    DELETE FROM RENBELIX_Address WHERE addressId IN (SELECT o.shippingAddressId FROM RENBELIX_Order o WHERE o.orderId = orderId)
        OR addressId IN (SELECT o.billingAddressId FROM RENBELIX_Order o WHERE o.orderId = orderId);
    DELETE i FROM RENBELIX_Order_Item i WHERE i.orderId = orderId;
    DELETE t FROM RENBELIX_Order_Total t WHERE t.orderId = orderId;
    DELETE n FROM RENBELIX_Order_Note n WHERE n.orderId = orderId;
    DELETE p FROM RENBELIX_PaymentTransaction p WHERE p.orderId = orderId;
    DELETE c FROM RENBELIX_CreditCard c WHERE c.orderId = orderId;
    DELETE o FROM RENBELIX_Order o WHERE o.orderId = orderId;
END //

-- The header, addresses, card and totals shared by both ways of creating an order; returns the new order's id.
CREATE PROCEDURE RENBELIX_Order_Create(IN userName VARCHAR(256), IN email VARCHAR(256), IN userHostAddress VARCHAR(50),
    IN discountRate DECIMAL(9,4), IN shippingMethod VARCHAR(150), IN shipAddress LONGTEXT, IN billAddress LONGTEXT,
    IN checkoutPaymentTypeId INT, IN creditCard LONGTEXT, IN totals LONGTEXT, IN customField LONGTEXT, IN orderStatusId INT,
    OUT orderId INT)
BEGIN
    DECLARE userId INT;
    DECLARE shipId INT;
    DECLARE billId INT;
    DECLARE n INT DEFAULT 1;
    DECLARE record LONGTEXT;
    CALL RENBELIX_User_Ensure(userName, email, userId);
    CALL RENBELIX_Address_AddPacked(NULL, shipAddress, shipId);
    CALL RENBELIX_Address_AddPacked(NULL, billAddress, billId);
    INSERT INTO RENBELIX_Order (userId, created, orderStatusId, shippingMethod, email, userIp, customField, shippingAddressId,
        billingAddressId, checkoutPaymentTypeId, discountRate)
    VALUES (userId, NOW(), COALESCE(orderStatusId, 1), shippingMethod, email, userHostAddress, customField, shipId, billId,
        checkoutPaymentTypeId, COALESCE(discountRate, 0));
    SET orderId = LAST_INSERT_ID();
    UPDATE RENBELIX_Order o SET o.orderNumber = CAST(100000 + orderId AS CHAR) WHERE o.orderId = orderId;
    IF creditCard IS NOT NULL THEN
        INSERT INTO RENBELIX_CreditCard (orderId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone, creditCardTypeId, created)
        VALUES (orderId, RENBELIX_Field(creditCard, 1), RENBELIX_Field(creditCard, 2), RENBELIX_Field(creditCard, 3),
            RENBELIX_Field(creditCard, 4), RENBELIX_Field(creditCard, 5), RENBELIX_Field(creditCard, 6),
            CAST(RENBELIX_Field(creditCard, 7) AS INT), NOW());
    END IF;
    WHILE n <= RENBELIX_Count(totals, ',') DO
        SET record = RENBELIX_Split(totals, ',', n);
        INSERT INTO RENBELIX_Order_Total (orderId, name, note, amount, sortOrder)
            VALUES (orderId, RENBELIX_Field(record, 1), RENBELIX_Field(record, 2), CAST(RENBELIX_Field(record, 3) AS DECIMAL(19,4)), n);
        SET n = n + 1;
    END WHILE;
END //

-- An order line for a product and its chosen attribute values; the stock goes down.
CREATE PROCEDURE RENBELIX_Order_Item_Insert(IN orderId INT, IN productId INT, IN attributeValueIds VARCHAR(500), IN price DECIMAL(19,4),
    IN originalPrice DECIMAL(19,4), IN quantity INT, IN customField LONGTEXT)
BEGIN
    INSERT INTO RENBELIX_Order_Item (orderId, productId, sku, productName, productTypeId, imageId, shipEstimate, quantity, price,
        originalPrice, customField, attributeValueIds, attributes, billingCycle)
    SELECT orderId, p.productId, p.sku, p.productName, p.productTypeId, p.defaultImageId, e.estimate, quantity, price,
        originalPrice, customField, NULLIF(attributeValueIds, ''), RENBELIX_AttributeText(attributeValueIds), p.billingCycle
    FROM RENBELIX_Product p JOIN RENBELIX_Ship_Estimate_lkp e ON e.shipEstimateId = p.shipEstimateId WHERE p.productId = productId;
    UPDATE RENBELIX_Product p SET p.quantity = p.quantity - quantity, p.soldCount = p.soldCount + quantity WHERE p.productId = productId;
    UPDATE RENBELIX_Product_Attribute_Value v SET v.quantity = v.quantity - quantity
        WHERE FIND_IN_SET(v.productAttributeValueId, attributeValueIds) > 0;
END //

-- The price of a product with its attribute adjustments, less a discount rate.
CREATE FUNCTION RENBELIX_ItemPrice(productId INT, attributeValueIds VARCHAR(500), discountRate DECIMAL(9,4)) RETURNS DECIMAL(19,4) READS SQL DATA
    RETURN ROUND((SELECT COALESCE(p.salePrice, p.price) FROM RENBELIX_Product p WHERE p.productId = productId) * (1 - COALESCE(discountRate, 0)), 2)
        + COALESCE((SELECT SUM(v.priceAdjustment) FROM RENBELIX_Product_Attribute_Value v
            WHERE FIND_IN_SET(v.productAttributeValueId, attributeValueIds) > 0), 0) //

CREATE PROCEDURE RENBELIX_Order_Add(IN userName VARCHAR(256), IN cartUserName VARCHAR(256), IN email VARCHAR(256),
    IN userHostAddress VARCHAR(50), IN discountRate DECIMAL(9,4), IN shippingMethod VARCHAR(150), IN shipAddress LONGTEXT,
    IN billAddress LONGTEXT, IN checkoutPaymentTypeId INT, IN checkoutPaymentType VARCHAR(50), IN creditCard LONGTEXT,
    IN totals LONGTEXT, IN orderStatusId INT)
BEGIN
    DECLARE id INT;
    DECLARE cart INT;
    DECLARE done BOOLEAN DEFAULT FALSE;
    DECLARE itemProductId INT;
    DECLARE itemValueIds VARCHAR(500);
    DECLARE itemQuantity INT;
    DECLARE itemCustomField LONGTEXT;
    DECLARE items CURSOR FOR SELECT i.productId, COALESCE(i.attributeValueIds, ''), i.quantity, i.customField FROM RENBELIX_Cart_Item i
        WHERE i.cartId = cart ORDER BY i.cartItemId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
    SELECT c.cartId INTO cart FROM RENBELIX_Cart c WHERE c.userName = cartUserName;
    CALL RENBELIX_Order_Create(userName, email, userHostAddress, discountRate, shippingMethod, shipAddress, billAddress,
        checkoutPaymentTypeId, creditCard, totals, NULL, orderStatusId, id);
    SET done = FALSE;
    OPEN items;
    read_items: LOOP
        FETCH items INTO itemProductId, itemValueIds, itemQuantity, itemCustomField;
        IF done THEN LEAVE read_items; END IF;
        CALL RENBELIX_Order_Item_Insert(id, itemProductId, itemValueIds, RENBELIX_ItemPrice(itemProductId, itemValueIds, discountRate),
            RENBELIX_ItemPrice(itemProductId, itemValueIds, 0), itemQuantity, itemCustomField);
    END LOOP;
    CLOSE items;
    DELETE i FROM RENBELIX_Cart_Item i WHERE i.cartId = cart;
    SELECT o.orderNumber FROM RENBELIX_Order o WHERE o.orderId = id;
END //

-- Items come as "sku;attributeValueIds;quantity;customField" records.
CREATE PROCEDURE RENBELIX_Order_AddByExternalData(IN userName VARCHAR(256), IN email VARCHAR(256), IN userHostAddress VARCHAR(50),
    IN shippingMethod VARCHAR(150), IN shipAddress LONGTEXT, IN billAddress LONGTEXT, IN checkoutPaymentTypeId INT,
    IN checkoutPaymentType VARCHAR(50), IN creditCard LONGTEXT, IN totals LONGTEXT, IN items LONGTEXT, IN customField LONGTEXT,
    IN orderStatusId INT)
BEGIN
    DECLARE id INT;
    DECLARE n INT DEFAULT 1;
    DECLARE record LONGTEXT;
    DECLARE itemProductId INT;
    DECLARE itemValueIds VARCHAR(500);
    CALL RENBELIX_Order_Create(userName, email, userHostAddress, 0, shippingMethod, shipAddress, billAddress,
        checkoutPaymentTypeId, creditCard, totals, customField, orderStatusId, id);
    WHILE n <= RENBELIX_Count(items, ',') DO
        SET record = RENBELIX_Split(items, ',', n);
        SET itemProductId = NULL;
        SELECT p.productId INTO itemProductId FROM RENBELIX_Product p WHERE p.sku = RENBELIX_Field(record, 1);
        IF itemProductId IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Unknown product SKU in the order items.';
        END IF;
        SET itemValueIds = COALESCE(RENBELIX_Field(record, 2), '');
        CALL RENBELIX_Order_Item_Insert(id, itemProductId, itemValueIds, RENBELIX_ItemPrice(itemProductId, itemValueIds, 0),
            RENBELIX_ItemPrice(itemProductId, itemValueIds, 0), CAST(RENBELIX_Field(record, 3) AS INT), RENBELIX_Field(record, 4));
        SET n = n + 1;
    END WHILE;
    SELECT o.orderNumber FROM RENBELIX_Order o WHERE o.orderId = id;
END //

-- The child order of a recurring item for one billing cycle: the parent's user and shipping method, one line for the
-- item at the given price; returns its order number.
CREATE PROCEDURE RENBELIX_Order_AddRecurring(IN orderItemId INT, IN price DECIMAL(19,4), IN customField LONGTEXT, IN email VARCHAR(256),
    IN shipAddress LONGTEXT, IN billAddress LONGTEXT, IN checkoutPaymentTypeId INT, IN checkoutPaymentType VARCHAR(50),
    IN creditCard LONGTEXT, IN totals LONGTEXT, IN orderStatusId INT)
BEGIN
    DECLARE id INT;
    DECLARE parentId INT;
    DECLARE parentUser VARCHAR(256);
    DECLARE parentShipping VARCHAR(150);
    DECLARE parentIp VARCHAR(50);
    SELECT o.orderId, u.userName, o.shippingMethod, o.userIp INTO parentId, parentUser, parentShipping, parentIp
        FROM RENBELIX_Order_Item i JOIN RENBELIX_Order o ON o.orderId = i.orderId JOIN RENBELIX_User u ON u.userId = o.userId
        WHERE i.orderItemId = orderItemId;
    CALL RENBELIX_Order_Create(parentUser, email, parentIp, 0, parentShipping, shipAddress, billAddress,
        checkoutPaymentTypeId, creditCard, totals, NULL, orderStatusId, id);
    UPDATE RENBELIX_Order o SET o.parentOrderId = parentId WHERE o.orderId = id;
    INSERT INTO RENBELIX_Order_Item (orderId, productId, sku, productName, productTypeId, imageId, shipEstimate, quantity, price,
        originalPrice, customField, attributeValueIds, attributes)
    SELECT id, i.productId, i.sku, i.productName, i.productTypeId, i.imageId, i.shipEstimate, 1, price, price, customField,
        i.attributeValueIds, i.attributes FROM RENBELIX_Order_Item i WHERE i.orderItemId = orderItemId;
    SELECT o.orderNumber FROM RENBELIX_Order o WHERE o.orderId = id;
END //

-- Recurring items: those due for billing, and the next billing date of one.
CREATE PROCEDURE RENBELIX_Order_Item_GetAllRecurringToProcess(IN now_ DATETIME)
BEGIN
    SELECT i.orderItemId, i.orderId, i.productId, i.imageId, i.quantity, i.sku, i.productName, i.productTypeId,
        i.shipEstimate, i.price, i.originalPrice, i.customField, o.userId, i.attributes, i.shipTrackingId, i.billingCycle,
        i.nextBillingDate
    FROM RENBELIX_Order_Item i JOIN RENBELIX_Order o ON o.orderId = i.orderId
    WHERE i.billingCycle IS NOT NULL AND i.nextBillingDate <= now_ ORDER BY i.orderItemId;
END //

CREATE PROCEDURE RENBELIX_Order_Item_UpdateRecurringBilling(IN orderItemId INT, IN nextBillingDate DATETIME)
BEGIN
    UPDATE RENBELIX_Order_Item i SET i.nextBillingDate = nextBillingDate WHERE i.orderItemId = orderItemId;
END //

CREATE PROCEDURE RENBELIX_GiftCertificate_Add(IN orderItemId INT, IN code VARCHAR(50), IN amount DECIMAL(19,4), IN note LONGTEXT)
BEGIN
    INSERT INTO RENBELIX_GiftCertificate (orderItemId, code, amount, note, created) VALUES (orderItemId, code, amount, note, NOW());
END //

-- Order items
CREATE PROCEDURE RENBELIX_Order_Item_Add(IN orderId INT, IN productId INT, IN attributeValueIds VARCHAR(500), IN price DECIMAL(19,4),
    IN quantity INT, IN customField LONGTEXT)
BEGIN
    CALL RENBELIX_Order_Item_Insert(orderId, productId, COALESCE(attributeValueIds, ''), price,
        RENBELIX_ItemPrice(productId, COALESCE(attributeValueIds, ''), 0), quantity, customField);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Order_Item_Update(IN orderItemId INT, IN price DECIMAL(19,4), IN quantity INT)
BEGIN
    UPDATE RENBELIX_Order_Item i SET i.price = price, i.quantity = quantity WHERE i.orderItemId = orderItemId;
END //

CREATE PROCEDURE RENBELIX_Order_Item_UpdateCustomField(IN orderItemId INT, IN customField LONGTEXT)
BEGIN
    UPDATE RENBELIX_Order_Item i SET i.customField = customField WHERE i.orderItemId = orderItemId;
END //

-- restock 1 puts the item's quantity back into the product's (and its attribute values') stock.
CREATE PROCEDURE RENBELIX_Order_Item_Delete(IN orderItemId INT, IN restock BOOLEAN)
BEGIN
    IF restock THEN
        UPDATE RENBELIX_Product p JOIN RENBELIX_Order_Item i ON i.productId = p.productId
            SET p.quantity = p.quantity + i.quantity, p.soldCount = p.soldCount - i.quantity WHERE i.orderItemId = orderItemId;
        UPDATE RENBELIX_Product_Attribute_Value v JOIN RENBELIX_Order_Item i ON FIND_IN_SET(v.productAttributeValueId, i.attributeValueIds) > 0
            SET v.quantity = v.quantity + i.quantity WHERE i.orderItemId = orderItemId;
    END IF;
    DELETE i FROM RENBELIX_Order_Item i WHERE i.orderItemId = orderItemId;
END //

-- Order totals
CREATE PROCEDURE RENBELIX_Order_Total_Add(IN orderId INT, IN name VARCHAR(100), IN amount DECIMAL(19,4), IN note VARCHAR(256), IN sortOrder INT)
BEGIN
    INSERT INTO RENBELIX_Order_Total (orderId, name, amount, note, sortOrder) VALUES (orderId, name, amount, note, sortOrder);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Order_Total_Update(IN orderTotalId INT, IN name VARCHAR(100), IN amount DECIMAL(19,4), IN note VARCHAR(256), IN sortOrder INT)
BEGIN
    UPDATE RENBELIX_Order_Total t SET t.name = name, t.amount = amount, t.note = note, t.sortOrder = sortOrder WHERE t.orderTotalId = orderTotalId;
END //

CREATE PROCEDURE RENBELIX_Order_Total_Delete(IN orderTotalId INT)
BEGIN
    DELETE t FROM RENBELIX_Order_Total t WHERE t.orderTotalId = orderTotalId;
END //

-- Shipment tracking: ids are the order items shipped together ("1,2").
CREATE PROCEDURE RENBELIX_ShipTracking_Add(IN carrierId INT, IN trackingNumber VARCHAR(100), IN shipDate DATETIME, IN orderItemIds VARCHAR(1000))
BEGIN
    DECLARE id INT;
    INSERT INTO RENBELIX_ShipTracking (carrierId, trackingNumber, shipDate) VALUES (carrierId, trackingNumber, shipDate);
    SET id = LAST_INSERT_ID();
    UPDATE RENBELIX_Order_Item i SET i.shipTrackingId = id WHERE FIND_IN_SET(i.orderItemId, orderItemIds) > 0;
    SELECT id;
END //

CREATE PROCEDURE RENBELIX_ShipTracking_Update(IN shipTrackingId INT, IN carrierId INT, IN trackingNumber VARCHAR(100), IN shipDate DATETIME,
    IN orderItemIds VARCHAR(1000))
BEGIN
    UPDATE RENBELIX_ShipTracking st SET st.carrierId = carrierId, st.trackingNumber = trackingNumber, st.shipDate = shipDate
        WHERE st.shipTrackingId = shipTrackingId;
    UPDATE RENBELIX_Order_Item i SET i.shipTrackingId = NULL WHERE i.shipTrackingId = shipTrackingId;
    UPDATE RENBELIX_Order_Item i SET i.shipTrackingId = shipTrackingId WHERE FIND_IN_SET(i.orderItemId, orderItemIds) > 0;
END //

CREATE PROCEDURE RENBELIX_ShipTracking_Delete(IN shipTrackingId INT)
BEGIN
    UPDATE RENBELIX_Order_Item i SET i.shipTrackingId = NULL WHERE i.shipTrackingId = shipTrackingId;
    DELETE st FROM RENBELIX_ShipTracking st WHERE st.shipTrackingId = shipTrackingId;
END //

-- Lookups
CREATE PROCEDURE RENBELIX_ShipCarrier_GetAll()
BEGIN
    SELECT c.carrierId, c.name, c.trackingUrlFormat FROM RENBELIX_ShipCarrier_lkp c ORDER BY c.name;
END //

CREATE PROCEDURE RENBELIX_ShipType_GetAll()
BEGIN
    SELECT t.shipTypeId, t.type, t.isDownloadable FROM RENBELIX_ShipType_lkp t ORDER BY t.shipTypeId;
END //

CREATE PROCEDURE RENBELIX_OrderPipeline_Processor_GetAll()
BEGIN
    SELECT p.orderPipelineProcessorId, p.name, p.orderStatusIdSource, p.isDownloadBypass, p.isWebDriven, p.displayName
    FROM RENBELIX_OrderPipeline_Processor p ORDER BY p.orderPipelineProcessorId;
END //

CREATE PROCEDURE RENBELIX_Referral_GetAll()
BEGIN
    SELECT r.referralId, r.source, r.sortOrder FROM RENBELIX_Referral_lkp r ORDER BY r.sortOrder;
END //

CREATE PROCEDURE RENBELIX_ProductStatus_GetAll()
BEGIN
    SELECT s.statusId, s.status FROM RENBELIX_Product_Status_lkp s ORDER BY s.statusId;
END //

CREATE PROCEDURE RENBELIX_ProductType_GetAll()
BEGIN
    SELECT t.productTypeId, t.productType FROM RENBELIX_ProductType_lkp t ORDER BY t.productTypeId;
END //

CREATE PROCEDURE RENBELIX_TaxType_GetAll()
BEGIN
    SELECT t.taxTypeId, t.type, t.isExempt FROM RENBELIX_TaxType_lkp t ORDER BY t.taxTypeId;
END //

CREATE PROCEDURE RENBELIX_Country_GetAll()
BEGIN
    SELECT c.countryId, c.name, c.codeISO3166, c.sortOrder FROM RENBELIX_Country_lkp c ORDER BY c.sortOrder, c.name;
END //

CREATE PROCEDURE RENBELIX_Country_Get(IN countryId INT)
BEGIN
    SELECT c.countryId, c.name, c.codeISO3166, c.sortOrder FROM RENBELIX_Country_lkp c WHERE c.countryId = countryId;
END //

CREATE PROCEDURE RENBELIX_Country_GetFromCodeISO3166(IN codeISO3166 CHAR(2))
BEGIN
    SELECT c.countryId, c.name, c.codeISO3166, c.sortOrder FROM RENBELIX_Country_lkp c WHERE c.codeISO3166 = codeISO3166;
END //

-- Categories
CREATE PROCEDURE RENBELIX_Category_GetAll()
BEGIN
    DECLARE isFeatured BOOLEAN DEFAULT FALSE;
    DECLARE featuredSortOrder INT DEFAULT 0;
    SELECT c.categoryId, c.parentCategoryId, c.name, c.description, c.fullPath, isFeatured, featuredSortOrder
    FROM RENBELIX_Category c ORDER BY c.fullPath;
END //

CREATE PROCEDURE RENBELIX_Category_GetProductCategories(IN sku VARCHAR(100))
BEGIN
    SELECT c.categoryId, c.parentCategoryId, c.name, c.description, c.fullPath, pc.isFeatured, pc.featuredSortOrder
    FROM RENBELIX_Category c JOIN RENBELIX_Product_Category pc ON pc.categoryId = c.categoryId
    JOIN RENBELIX_Product p ON p.productId = pc.productId WHERE p.sku = sku ORDER BY c.fullPath;
END //

CREATE PROCEDURE RENBELIX_Category_Get(IN categoryId INT)
BEGIN
    DECLARE isFeatured BOOLEAN DEFAULT FALSE;
    DECLARE featuredSortOrder INT DEFAULT 0;
    SELECT c.categoryId, c.parentCategoryId, c.name, c.description, c.fullPath, isFeatured, featuredSortOrder
    FROM RENBELIX_Category c WHERE c.categoryId = categoryId;
END //

-- A category under a parent (a top category when null); its full path joins the names with "/". Returns its id.
CREATE PROCEDURE RENBELIX_Category_Add(IN parentCategoryId INT, IN name VARCHAR(150), IN description LONGTEXT, IN sortOrder INT)
BEGIN
    DECLARE parentPath VARCHAR(1000);
    SELECT c.fullPath INTO parentPath FROM RENBELIX_Category c WHERE c.categoryId = parentCategoryId;
    INSERT INTO RENBELIX_Category (parentCategoryId, name, description, fullPath, sortOrder)
    VALUES (parentCategoryId, name, description, IF(parentPath IS NULL, name, CONCAT(parentPath, '/', name)), sortOrder);
    SELECT LAST_INSERT_ID();
END //

-- Each category's count of active products, its subcategories' included.
CREATE PROCEDURE RENBELIX_Category_UpdateProductCount()
BEGIN
    UPDATE RENBELIX_Category c JOIN (SELECT c2.categoryId, COUNT(DISTINCT p.productId) AS n FROM RENBELIX_Category c2
        LEFT JOIN RENBELIX_Category sub ON sub.fullPath = c2.fullPath OR sub.fullPath LIKE CONCAT(c2.fullPath, '/%')
        LEFT JOIN RENBELIX_Product_Category pc ON pc.categoryId = sub.categoryId
        LEFT JOIN RENBELIX_Product p ON p.productId = pc.productId AND p.statusId = 1 GROUP BY c2.categoryId) t
        ON t.categoryId = c.categoryId SET c.productCount = t.n;
END //

-- A category's products counted with its subcategories'.
CREATE PROCEDURE RENBELIX_Category_GetStatistics(IN categoryId INT)
BEGIN
    DECLARE productCount INT;
    DECLARE productQuantity INT;
    SELECT COUNT(DISTINCT p.productId), SUM(p.quantity) INTO productCount, productQuantity
    FROM RENBELIX_Category c JOIN RENBELIX_Category sub ON sub.fullPath = c.fullPath OR sub.fullPath LIKE CONCAT(c.fullPath, '/%')
    JOIN RENBELIX_Product_Category pc ON pc.categoryId = sub.categoryId JOIN RENBELIX_Product p ON p.productId = pc.productId
    WHERE c.categoryId = categoryId;
    SELECT productCount, productQuantity;
END //

-- Payment transactions
CREATE PROCEDURE RENBELIX_PaymentTransaction_Add(IN orderNumber VARCHAR(50), IN paymentGatewayTypeId INT, IN paymentTransactionTypeId INT,
    IN transactionDate DATETIME, IN amount DECIMAL(19,4), IN response LONGTEXT, IN authorizationCode VARCHAR(200), IN avs VARCHAR(50),
    IN cvv VARCHAR(50), IN success BOOLEAN, IN error LONGTEXT, IN debug LONGTEXT)
BEGIN
    INSERT INTO RENBELIX_PaymentTransaction (orderId, paymentGatewayTypeId, paymentTransactionTypeId, transactionDate, amount, response,
        authorizationCode, avs, cvv, success, error, debug)
    SELECT o.orderId, paymentGatewayTypeId, paymentTransactionTypeId, transactionDate, amount, response, authorizationCode, avs, cvv,
        success, error, debug FROM RENBELIX_Order o WHERE o.orderNumber = orderNumber;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Order not found.';
    END IF;
    SELECT LAST_INSERT_ID();
END //

-- Users: the user rows, their billing addresses (with userId) and the countries.
CREATE PROCEDURE RENBELIX_User_Result(IN condition_ LONGTEXT)
BEGIN
    SET @sql = CONCAT('SELECT u.userId, u.userName, u.email, u.created, u.newsLetter, u.referralId, u.otherReferralSource ',
        'FROM RENBELIX_User u WHERE ', condition_, ' ORDER BY u.userId');
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SET @sql = CONCAT('SELECT a.addressId, a.userId, a.isBilling, a.isDefaultShipping, a.firstName, a.lastName, a.companyName, a.address, ',
        'a.address2, a.city, a.state, a.zipcode, a.countryId, a.phone, a.phoneExt FROM RENBELIX_Address a JOIN RENBELIX_User u ',
        'ON u.userId = a.userId WHERE a.isBilling AND ', condition_);
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SELECT c.countryId, c.name, c.codeISO3166, c.sortOrder FROM RENBELIX_Country_lkp c;
END //

CREATE PROCEDURE RENBELIX_User_Get(IN userId INT)
BEGIN
    SET @userId = userId;
    CALL RENBELIX_User_Result('u.userId = @userId');
END //

CREATE PROCEDURE RENBELIX_User_GetByUserName(IN userName VARCHAR(256))
BEGIN
    SET @userName = userName;
    CALL RENBELIX_User_Result('u.userName = @userName');
END //

CREATE PROCEDURE RENBELIX_User_Search(IN keywords VARCHAR(500), IN `from` DATETIME, IN `to` DATETIME, IN rowsPerPage INT, IN rowIndex INT,
    IN orderBy VARCHAR(50), IN `asc` BOOLEAN, OUT totalUsers INT)
BEGIN
    DECLARE sortColumn VARCHAR(50) DEFAULT CASE LOWER(COALESCE(orderBy, '')) WHEN 'username' THEN 'u.userName'
        WHEN 'email' THEN 'u.email' ELSE 'u.created' END;
    SET @keywords = REPLACE(REPLACE(keywords, '+', ''), '*', '%'), @from = `from`, @to = `to`;
    SELECT COUNT(*) INTO totalUsers FROM RENBELIX_User u WHERE u.created BETWEEN @from AND @to
        AND (@keywords IS NULL OR u.userName LIKE CONCAT('%', @keywords) OR u.email LIKE CONCAT('%', @keywords));
    SET @sql = CONCAT('SELECT GROUP_CONCAT(t.userId) INTO @ids FROM (SELECT u.userId FROM RENBELIX_User u WHERE u.created BETWEEN @from AND @to ',
        'AND (@keywords IS NULL OR u.userName LIKE CONCAT(''%'', @keywords) OR u.email LIKE CONCAT(''%'', @keywords)) ORDER BY ', sortColumn,
        IF(orderBy IS NULL OR `asc` = FALSE, ' DESC', ' ASC'), ' LIMIT ', GREATEST(COALESCE(rowIndex, 0), 0), ', ',
        GREATEST(COALESCE(rowsPerPage, 10), 0), ') t');
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    CALL RENBELIX_User_Result('FIND_IN_SET(u.userId, @ids) > 0');
END //

CREATE PROCEDURE RENBELIX_User_Add(IN userName VARCHAR(256), IN newsLetter BOOLEAN, IN referralId INT, IN otherReferralSource VARCHAR(256),
    IN firstName VARCHAR(100), IN lastName VARCHAR(100), IN companyName VARCHAR(200), IN address VARCHAR(200), IN address2 VARCHAR(200),
    IN city VARCHAR(100), IN state VARCHAR(100), IN zipcode VARCHAR(20), IN countryId INT, IN phone VARCHAR(50), IN phoneExt VARCHAR(20),
    IN created DATETIME)
BEGIN
    DECLARE id INT;
    INSERT INTO RENBELIX_User (userName, created, newsLetter, referralId, otherReferralSource)
        VALUES (userName, COALESCE(created, NOW()), COALESCE(newsLetter, FALSE), referralId, otherReferralSource);
    SET id = LAST_INSERT_ID();
    INSERT INTO RENBELIX_Address (userId, isBilling, isDefaultShipping, firstName, lastName, companyName, address, address2, city, state,
        zipcode, countryId, phone, phoneExt)
    VALUES (id, TRUE, FALSE, firstName, lastName, companyName, address, address2, city, state, zipcode, countryId, phone, phoneExt);
    UPDATE RENBELIX_User u SET u.billingAddressId = LAST_INSERT_ID() WHERE u.userId = id;
    SELECT id;
END //

CREATE PROCEDURE RENBELIX_User_Update_BillingAddress(IN userName VARCHAR(256), IN firstName VARCHAR(100), IN lastName VARCHAR(100),
    IN companyName VARCHAR(200), IN address VARCHAR(200), IN address2 VARCHAR(200), IN city VARCHAR(100), IN state VARCHAR(100),
    IN zipcode VARCHAR(20), IN countryId INT, IN phone VARCHAR(50), IN phoneExt VARCHAR(20))
BEGIN
    UPDATE RENBELIX_Address a JOIN RENBELIX_User u ON u.userId = a.userId
    SET a.firstName = firstName, a.lastName = lastName, a.companyName = companyName, a.address = address, a.address2 = address2,
        a.city = city, a.state = state, a.zipcode = zipcode, a.countryId = countryId, a.phone = phone, a.phoneExt = phoneExt
    WHERE u.userName = userName AND a.isBilling;
END //

CREATE PROCEDURE RENBELIX_User_Update_Optional(IN userName VARCHAR(256), IN newsLetter BOOLEAN)
BEGIN
    UPDATE RENBELIX_User u SET u.newsLetter = newsLetter WHERE u.userName = userName;
END //

CREATE PROCEDURE RENBELIX_User_Delete(IN userName VARCHAR(256))
BEGIN
    DELETE a FROM RENBELIX_Address a JOIN RENBELIX_User u ON u.userId = a.userId WHERE u.userName = userName;
    DELETE c FROM RENBELIX_CreditCard c JOIN RENBELIX_User u ON u.userId = c.userId WHERE u.userName = userName AND c.orderId IS NULL;
    DELETE u FROM RENBELIX_User u WHERE u.userName = userName AND NOT EXISTS (SELECT 1 FROM RENBELIX_Order o WHERE o.userId = u.userId);
END //

-- Address book
CREATE PROCEDURE RENBELIX_Address_Add(IN userName VARCHAR(256), IN isBilling BOOLEAN, IN firstName VARCHAR(100), IN lastName VARCHAR(100),
    IN companyName VARCHAR(200), IN address VARCHAR(200), IN address2 VARCHAR(200), IN city VARCHAR(100), IN state VARCHAR(100),
    IN zipcode VARCHAR(20), IN countryId INT, IN phone VARCHAR(50), IN phoneExt VARCHAR(20))
BEGIN
    DECLARE id INT;
    CALL RENBELIX_User_Ensure(userName, NULL, id);
    INSERT INTO RENBELIX_Address (userId, isBilling, isDefaultShipping, firstName, lastName, companyName, address, address2, city, state,
        zipcode, countryId, phone, phoneExt)
    VALUES (id, isBilling, NOT EXISTS (SELECT 1 FROM RENBELIX_Address a WHERE a.userId = id AND a.isDefaultShipping), firstName, lastName,
        companyName, address, address2, city, state, zipcode, countryId, phone, phoneExt);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Address_Update(IN addressId INT, IN isDefaultShipping BOOLEAN, IN firstName VARCHAR(100), IN lastName VARCHAR(100),
    IN companyName VARCHAR(200), IN address VARCHAR(200), IN address2 VARCHAR(200), IN city VARCHAR(100), IN state VARCHAR(100),
    IN zipcode VARCHAR(20), IN countryId INT, IN phone VARCHAR(50), IN phoneExt VARCHAR(20))
BEGIN
    UPDATE RENBELIX_Address a SET a.firstName = firstName, a.lastName = lastName, a.companyName = companyName, a.address = address,
        a.address2 = address2, a.city = city, a.state = state, a.zipcode = zipcode, a.countryId = countryId, a.phone = phone,
        a.phoneExt = phoneExt WHERE a.addressId = addressId;
    IF isDefaultShipping THEN
        CALL RENBELIX_Address_SetDefault(addressId);
    END IF;
END //

CREATE PROCEDURE RENBELIX_Address_SetDefault(IN addressId INT)
BEGIN
    UPDATE RENBELIX_Address a JOIN RENBELIX_Address chosen ON chosen.userId = a.userId
        SET a.isDefaultShipping = (a.addressId = chosen.addressId) WHERE chosen.addressId = addressId;
END //

CREATE PROCEDURE RENBELIX_Address_Delete(IN addressId INT)
BEGIN
    DELETE a FROM RENBELIX_Address a WHERE a.addressId = addressId AND NOT a.isBilling;
END //

CREATE PROCEDURE RENBELIX_Address_GetShipping(IN userName VARCHAR(256))
BEGIN
    SELECT a.addressId, a.isBilling, a.isDefaultShipping, a.firstName, a.lastName, a.companyName, a.address, a.address2, a.city, a.state,
        a.zipcode, a.countryId, a.phone, a.phoneExt
    FROM RENBELIX_Address a JOIN RENBELIX_User u ON u.userId = a.userId WHERE u.userName = userName AND NOT a.isBilling
    ORDER BY a.isDefaultShipping DESC, a.addressId;
    SELECT c.countryId, c.name, c.codeISO3166, c.sortOrder FROM RENBELIX_Country_lkp c;
END //

-- Stored cards: the card rows, then all card types.
CREATE PROCEDURE RENBELIX_CreditCard_Result(IN condition_ LONGTEXT)
BEGIN
    SET @sql = CONCAT('SELECT c.creditCardId, c.orderId, c.creditCardTypeId, c.cardNumber, c.cardholderName, c.expireYear, c.expireMonth, ',
        'c.cvv2, c.phone, c.isDefault FROM RENBELIX_CreditCard c LEFT JOIN RENBELIX_User u ON u.userId = c.userId WHERE ', condition_,
        ' ORDER BY c.isDefault DESC, c.creditCardId');
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SELECT t.creditCardTypeId, t.type, t.shortType, t.enabled FROM RENBELIX_CreditCard_Type_lkp t;
END //

CREATE PROCEDURE RENBELIX_CreditCard_Get(IN userName VARCHAR(256))
BEGIN
    SET @userName = userName;
    CALL RENBELIX_CreditCard_Result('u.userName = @userName AND c.orderId IS NULL');
END //

CREATE PROCEDURE RENBELIX_CreditCard_GetById(IN creditCardId INT)
BEGIN
    SET @creditCardId = creditCardId;
    CALL RENBELIX_CreditCard_Result('c.creditCardId = @creditCardId');
END //

CREATE PROCEDURE RENBELIX_CreditCard_Add(IN userName VARCHAR(256), IN creditCardTypeId INT, IN cardNumber VARCHAR(500),
    IN cardholderName VARCHAR(200), IN expireYear VARCHAR(4), IN expireMonth VARCHAR(2), IN cvv2 VARCHAR(10), IN phone VARCHAR(50))
BEGIN
    DECLARE id INT;
    CALL RENBELIX_User_Ensure(userName, NULL, id);
    INSERT INTO RENBELIX_CreditCard (userId, creditCardTypeId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone, created, isDefault)
    VALUES (id, creditCardTypeId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone, NOW(),
        NOT EXISTS (SELECT 1 FROM RENBELIX_CreditCard c WHERE c.userId = id AND c.orderId IS NULL));
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_CreditCard_Update(IN creditCardId INT, IN creditCardTypeId INT, IN cardNumber VARCHAR(500), IN cardholderName VARCHAR(200),
    IN expireYear VARCHAR(4), IN expireMonth VARCHAR(2), IN cvv2 VARCHAR(10), IN phone VARCHAR(50), IN isDefault BOOLEAN, IN isCleanedUp BOOLEAN)
BEGIN
    IF isDefault THEN
        UPDATE RENBELIX_CreditCard c JOIN RENBELIX_CreditCard chosen ON chosen.userId = c.userId AND chosen.orderId IS NULL
            SET c.isDefault = FALSE WHERE chosen.creditCardId = creditCardId AND c.orderId IS NULL;
    END IF;
    UPDATE RENBELIX_CreditCard c SET c.creditCardTypeId = creditCardTypeId, c.cardNumber = cardNumber, c.cardholderName = cardholderName,
        c.expireYear = expireYear, c.expireMonth = expireMonth, c.cvv2 = cvv2, c.phone = phone, c.isDefault = COALESCE(isDefault, c.isDefault),
        c.isCleanedUp = COALESCE(isCleanedUp, c.isCleanedUp) WHERE c.creditCardId = creditCardId;
END //

CREATE PROCEDURE RENBELIX_CreditCard_Delete(IN creditCardId INT)
BEGIN
    DELETE c FROM RENBELIX_CreditCard c WHERE c.creditCardId = creditCardId;
END //

-- Cards of orders that are finished (completed or canceled) or older than 30 days, not yet cleaned up.
CREATE PROCEDURE RENBELIX_CreditCard_GetForCleanUp()
BEGIN
    SELECT c.creditCardId FROM RENBELIX_CreditCard c JOIN RENBELIX_Order o ON o.orderId = c.orderId
    WHERE NOT c.isCleanedUp AND (o.orderStatusId IN (7, 90) OR o.created < NOW() - INTERVAL 30 DAY);
END //

CREATE PROCEDURE RENBELIX_CreditCard_Type_GetAll(IN enabledOnly BOOLEAN)
BEGIN
    SELECT t.creditCardTypeId, t.type, t.shortType, t.enabled FROM RENBELIX_CreditCard_Type_lkp t
    WHERE NOT COALESCE(enabledOnly, FALSE) OR t.enabled ORDER BY t.creditCardTypeId;
END //

CREATE PROCEDURE RENBELIX_CreditCard_Type_Update(IN creditCardTypeId INT, IN enabled BOOLEAN)
BEGIN
    UPDATE RENBELIX_CreditCard_Type_lkp t SET t.enabled = enabled WHERE t.creditCardTypeId = creditCardTypeId;
END //

-- Images, files and binaries stored in the database
CREATE PROCEDURE RENBELIX_Image_Add(IN bits LONGBLOB, IN mime VARCHAR(100))
BEGIN
    INSERT INTO RENBELIX_Image (bits, mime, timeUpdated) VALUES (bits, mime, NOW());
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Image_Get(IN imageId INT)
BEGIN
    SELECT i.imageId, i.bits, i.mime, i.timeUpdated FROM RENBELIX_Image i WHERE i.imageId = imageId;
END //

CREATE PROCEDURE RENBELIX_Image_GetTimeStamp(IN imageId INT)
BEGIN
    SELECT i.timeUpdated FROM RENBELIX_Image i WHERE i.imageId = imageId;
END //

CREATE PROCEDURE RENBELIX_File_Set(IN name VARCHAR(256), IN bits LONGBLOB, IN mime VARCHAR(100))
BEGIN
    INSERT INTO RENBELIX_File (name, bits, mime, timeUpdated) VALUES (name, bits, mime, NOW())
        ON DUPLICATE KEY UPDATE bits = VALUES(bits), mime = VALUES(mime), timeUpdated = NOW();
END //

CREATE PROCEDURE RENBELIX_File_Get(IN name VARCHAR(256))
BEGIN
    SELECT f.fileId, f.name, f.bits, f.mime, f.timeUpdated FROM RENBELIX_File f WHERE f.name = name;
END //

CREATE PROCEDURE RENBELIX_File_GetAll_NoBits()
BEGIN
    SELECT f.fileId, f.name, f.mime, f.timeUpdated FROM RENBELIX_File f ORDER BY f.name;
END //

CREATE PROCEDURE RENBELIX_File_GetTimeStamp(IN name VARCHAR(256))
BEGIN
    SELECT f.name, f.timeUpdated FROM RENBELIX_File f WHERE f.name = name;
END //

CREATE PROCEDURE RENBELIX_Binary_Add(IN data LONGBLOB, IN name VARCHAR(256))
BEGIN
    INSERT INTO RENBELIX_Binary (data, name, timeUpdated) VALUES (data, name, NOW());
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Binary_Get(IN binaryId INT)
BEGIN
    SELECT b.binaryId, b.data, b.name, b.timeUpdated FROM RENBELIX_Binary b WHERE b.binaryId = binaryId;
END //

CREATE PROCEDURE RENBELIX_Binary_GetTimeStamp(IN binaryId INT)
BEGIN
    SELECT b.name, b.timeUpdated FROM RENBELIX_Binary b WHERE b.binaryId = binaryId;
END //

CREATE PROCEDURE RENBELIX_Binary_Delete(IN binaryId INT)
BEGIN
    DELETE b FROM RENBELIX_Binary b WHERE b.binaryId = binaryId;
END //

-- A task is due when it has not run for its interval (and its start time has come); a due task is marked as run.
CREATE PROCEDURE RENBELIX_Task_IsScheduledToRun(IN taskName VARCHAR(150), IN intervalMinutes INT, IN startAt DATETIME)
BEGIN
    DECLARE due BOOLEAN DEFAULT FALSE;
    DECLARE lastRun DATETIME;
    IF startAt IS NULL OR NOW() >= startAt THEN
        SELECT t.lastRun INTO lastRun FROM RENBELIX_Task t WHERE t.taskName = taskName FOR UPDATE;
        IF lastRun IS NULL THEN
            INSERT INTO RENBELIX_Task (taskName, lastRun) VALUES (taskName, NOW());
            SET due = TRUE;
        ELSEIF lastRun <= NOW() - INTERVAL intervalMinutes MINUTE THEN
            UPDATE RENBELIX_Task t SET t.lastRun = NOW() WHERE t.taskName = taskName;
            SET due = TRUE;
        END IF;
    END IF;
    SELECT due;
END //

-- Roles with their discount rates
CREATE PROCEDURE RENBELIX_Role_GetAll()
BEGIN
    SELECT r.roleId, r.name, r.discountRate, r.minOrderAmount FROM RENBELIX_Role r ORDER BY r.name;
END //

CREATE PROCEDURE RENBELIX_Role_Get(IN name VARCHAR(256))
BEGIN
    SELECT r.roleId, r.name, r.discountRate, r.minOrderAmount FROM RENBELIX_Role r WHERE r.name = name;
END //

CREATE PROCEDURE RENBELIX_Role_Add(IN name VARCHAR(256), IN discountRate DECIMAL(9,4), IN minOrderAmount DECIMAL(19,4))
BEGIN
    INSERT INTO RENBELIX_Role (name, discountRate, minOrderAmount) VALUES (name, discountRate, minOrderAmount);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Role_Update(IN name VARCHAR(256), IN discountRate DECIMAL(9,4), IN minOrderAmount DECIMAL(19,4))
BEGIN
    UPDATE RENBELIX_Role r SET r.discountRate = discountRate, r.minOrderAmount = minOrderAmount WHERE r.name = name;
END //

CREATE PROCEDURE RENBELIX_Role_Delete(IN name VARCHAR(256))
BEGIN
    DELETE r FROM RENBELIX_Role r WHERE r.name = name;
END //

-- Manufacturers
CREATE PROCEDURE RENBELIX_Manufacturer_GetAll()
BEGIN
    SELECT m.manufacturerId, m.name, m.url, m.imageId FROM RENBELIX_Manufacturer m ORDER BY m.name;
END //

CREATE PROCEDURE RENBELIX_Manufacturer_Get(IN manufacturerId INT)
BEGIN
    SELECT m.manufacturerId, m.name, m.url, m.imageId FROM RENBELIX_Manufacturer m WHERE m.manufacturerId = manufacturerId;
END //

CREATE PROCEDURE RENBELIX_Manufacturer_Add(IN name VARCHAR(150), IN imageId INT, IN url VARCHAR(500))
BEGIN
    INSERT INTO RENBELIX_Manufacturer (name, imageId, url) VALUES (name, imageId, url);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Manufacturer_Update(IN manufacturerId INT, IN name VARCHAR(150), IN imageId INT, IN url VARCHAR(500))
BEGIN
    UPDATE RENBELIX_Manufacturer m SET m.name = name, m.imageId = imageId, m.url = url WHERE m.manufacturerId = manufacturerId;
END //

CREATE PROCEDURE RENBELIX_Manufacturer_Delete(IN manufacturerId INT)
BEGIN
    DELETE m FROM RENBELIX_Manufacturer m WHERE m.manufacturerId = manufacturerId
        AND NOT EXISTS (SELECT 1 FROM RENBELIX_Product p WHERE p.manufacturerId = m.manufacturerId);
END //

-- Product writes: the packed categories ("id;featured;sortOrder"), images (ids and titles), descriptors (titles,
-- descriptions, bullet flags) and attributes ("attributeId;value;adjustment;quantity;imageId[;value;...]") replace the
-- product's own.
CREATE PROCEDURE RENBELIX_Product_SetDetails(IN productId INT, IN categoriesValues LONGTEXT, IN imageIds LONGTEXT, IN imageTitleValues LONGTEXT,
    IN descriptorTitleValues LONGTEXT, IN descriptorDescriptionValues LONGTEXT, IN isBulletedListValues LONGTEXT, IN attributeValues LONGTEXT)
BEGIN
    DECLARE n INT DEFAULT 1;
    DECLARE v INT;
    DECLARE record LONGTEXT;
    DECLARE attributeId INT;
    DECLARE pa INT;
    DELETE c FROM RENBELIX_Product_Category c WHERE c.productId = productId;
    WHILE n <= RENBELIX_Count(categoriesValues, ',') DO
        SET record = RENBELIX_Split(categoriesValues, ',', n);
        INSERT INTO RENBELIX_Product_Category (productId, categoryId, isFeatured, featuredSortOrder)
            VALUES (productId, CAST(RENBELIX_Field(record, 1) AS INT), RENBELIX_Field(record, 2) = '1', CAST(RENBELIX_Field(record, 3) AS INT));
        SET n = n + 1;
    END WHILE;
    DELETE i FROM RENBELIX_Product_Image i WHERE i.productId = productId;
    SET n = 1;
    WHILE n <= RENBELIX_Count(imageIds, ',') DO
        INSERT INTO RENBELIX_Product_Image (productId, imageId, imageTitle, sortOrder)
            VALUES (productId, CAST(RENBELIX_Split(imageIds, ',', n) AS INT), RENBELIX_Field(RENBELIX_Split(imageTitleValues, ',', n), 1), n);
        SET n = n + 1;
    END WHILE;
    DELETE d FROM RENBELIX_Product_Descriptor d WHERE d.productId = productId;
    SET n = 1;
    WHILE n <= RENBELIX_Count(descriptorTitleValues, ',') DO
        INSERT INTO RENBELIX_Product_Descriptor (productId, title, descriptor, isBulletedList, sortOrder)
            VALUES (productId, RENBELIX_Field(RENBELIX_Split(descriptorTitleValues, ',', n), 1),
                RENBELIX_Field(RENBELIX_Split(descriptorDescriptionValues, ',', n), 1), RENBELIX_Split(isBulletedListValues, ',', n) = '1', n);
        SET n = n + 1;
    END WHILE;
    DELETE av FROM RENBELIX_Product_Attribute_Value av JOIN RENBELIX_Product_Attribute a ON a.productAttributeId = av.productAttributeId
        WHERE a.productId = productId;
    DELETE a FROM RENBELIX_Product_Attribute a WHERE a.productId = productId;
    SET n = 1;
    WHILE n <= RENBELIX_Count(attributeValues, ',') DO
        SET record = RENBELIX_Split(attributeValues, ',', n);
        SET attributeId = CAST(RENBELIX_Field(record, 1) AS INT);
        INSERT INTO RENBELIX_Product_Attribute (productId, attributeId, sortOrder) VALUES (productId, attributeId, n);
        SET pa = LAST_INSERT_ID();
        SET v = 0;
        WHILE 1 + v * 4 < RENBELIX_Count(record, ';') DO
            INSERT INTO RENBELIX_Product_Attribute_Value (productAttributeId, value, priceAdjustment, quantity, imageId, sortOrder)
            VALUES (pa, RENBELIX_Field(record, 2 + v * 4), CAST(RENBELIX_Field(record, 3 + v * 4) AS DECIMAL(19,4)),
                CAST(RENBELIX_Field(record, 4 + v * 4) AS INT), CAST(RENBELIX_Field(record, 5 + v * 4) AS INT), v + 1);
            SET v = v + 1;
        END WHILE;
        SET n = n + 1;
    END WHILE;
END //

CREATE PROCEDURE RENBELIX_Product_Add(IN productName VARCHAR(256), IN sku VARCHAR(100), IN shortDescription LONGTEXT, IN quantity INT,
    IN price DECIMAL(19,4), IN retailPrice DECIMAL(19,4), IN salePrice DECIMAL(19,4), IN cost DECIMAL(19,4), IN manufacturerId INT,
    IN manufacturerSKU VARCHAR(100), IN statusId INT, IN productTypeId INT, IN shipTypeId INT, IN shipEstimateId INT, IN taxTypeId INT,
    IN weight DECIMAL(19,4), IN weightMeasureId INT, IN length DECIMAL(19,4), IN height DECIMAL(19,4), IN width DECIMAL(19,4),
    IN dimensionMeasureId INT, IN sortOrder INT, IN timeCreated DATETIME, IN showIfOutofStock BOOLEAN, IN categoriesValues LONGTEXT,
    IN defaultImageId INT, IN imageIds LONGTEXT, IN imageTitleValues LONGTEXT, IN descriptorTitleValues LONGTEXT,
    IN descriptorDescriptionValues LONGTEXT, IN isBulletedListValues LONGTEXT, IN attributeValues LONGTEXT)
BEGIN
    DECLARE id INT;
    INSERT INTO RENBELIX_Product (productName, sku, shortDescription, quantity, price, retailPrice, salePrice, cost, manufacturerId,
        manufacturerSKU, statusId, productTypeId, shipTypeId, shipEstimateId, taxTypeId, weight, weightMeasureId, length, height, width,
        dimensionMeasureId, sortOrder, timeCreated, showIfOutofStock, defaultImageId)
    VALUES (productName, sku, shortDescription, quantity, price, retailPrice, salePrice, cost, manufacturerId, manufacturerSKU, statusId,
        productTypeId, shipTypeId, shipEstimateId, taxTypeId, weight, weightMeasureId, length, height, width, dimensionMeasureId,
        COALESCE(sortOrder, 0), COALESCE(timeCreated, NOW()), COALESCE(showIfOutofStock, TRUE), defaultImageId);
    SET id = LAST_INSERT_ID();
    CALL RENBELIX_Product_SetDetails(id, categoriesValues, imageIds, imageTitleValues, descriptorTitleValues, descriptorDescriptionValues,
        isBulletedListValues, attributeValues);
    SELECT id;
END //

CREATE PROCEDURE RENBELIX_Product_Update(IN productId INT, IN productName VARCHAR(256), IN sku VARCHAR(100), IN shortDescription LONGTEXT,
    IN quantity INT, IN price DECIMAL(19,4), IN retailPrice DECIMAL(19,4), IN salePrice DECIMAL(19,4), IN cost DECIMAL(19,4),
    IN manufacturerId INT, IN manufacturerSKU VARCHAR(100), IN statusId INT, IN productTypeId INT, IN shipTypeId INT, IN shipEstimateId INT,
    IN taxTypeId INT, IN weight DECIMAL(19,4), IN weightMeasureId INT, IN length DECIMAL(19,4), IN height DECIMAL(19,4),
    IN width DECIMAL(19,4), IN dimensionMeasureId INT, IN sortOrder INT, IN timeCreated DATETIME, IN showIfOutofStock BOOLEAN,
    IN categoriesValues LONGTEXT, IN defaultImageId INT, IN imageIds LONGTEXT, IN imageTitleValues LONGTEXT,
    IN descriptorTitleValues LONGTEXT, IN descriptorDescriptionValues LONGTEXT, IN isBulletedListValues LONGTEXT, IN attributeValues LONGTEXT)
BEGIN
    UPDATE RENBELIX_Product p SET p.productName = productName, p.sku = sku, p.shortDescription = shortDescription, p.quantity = quantity,
        p.price = price, p.retailPrice = retailPrice, p.salePrice = salePrice, p.cost = cost, p.manufacturerId = manufacturerId,
        p.manufacturerSKU = manufacturerSKU, p.statusId = statusId, p.productTypeId = productTypeId, p.shipTypeId = shipTypeId,
        p.shipEstimateId = shipEstimateId, p.taxTypeId = taxTypeId, p.weight = weight, p.weightMeasureId = weightMeasureId,
        p.length = length, p.height = height, p.width = width, p.dimensionMeasureId = dimensionMeasureId, p.sortOrder = COALESCE(sortOrder, 0),
        p.timeCreated = COALESCE(timeCreated, p.timeCreated), p.showIfOutofStock = COALESCE(showIfOutofStock, p.showIfOutofStock),
        p.defaultImageId = defaultImageId
    WHERE p.productId = productId;
    CALL RENBELIX_Product_SetDetails(productId, categoriesValues, imageIds, imageTitleValues, descriptorTitleValues, descriptorDescriptionValues,
        isBulletedListValues, attributeValues);
END //

-- The nightly and top-seller upkeep of the products: the units each sold in the last 30 days (activeIndex), the sort
-- order by it (top sellers first), and the products bought in the same orders.
CREATE PROCEDURE RENBELIX_Product_ActiveIndexUpdate()
BEGIN
    UPDATE RENBELIX_Product p SET p.activeIndex = (SELECT COALESCE(SUM(i.quantity), 0) FROM RENBELIX_Order_Item i
        JOIN RENBELIX_Order o ON o.orderId = i.orderId WHERE i.productId = p.productId AND o.created >= NOW() - INTERVAL 30 DAY
        AND o.orderStatusId <> 90);
END //

CREATE PROCEDURE RENBELIX_Product_SortOrderDailyUpdate()
BEGIN
    UPDATE RENBELIX_Product p JOIN (SELECT p2.productId, ROW_NUMBER() OVER (ORDER BY p2.activeIndex DESC, p2.sortOrder, p2.productId) AS n
        FROM RENBELIX_Product p2) r ON r.productId = p.productId SET p.sortOrder = r.n;
END //

CREATE PROCEDURE RENBELIX_Product_Populate_AlsoBought()
BEGIN
    DELETE FROM RENBELIX_Product_AlsoBought;
    INSERT INTO RENBELIX_Product_AlsoBought (productId, alsoBoughtProductId, orderCount)
    SELECT a.productId, b.productId, COUNT(DISTINCT a.orderId) FROM RENBELIX_Order_Item a
        JOIN RENBELIX_Order_Item b ON b.orderId = a.orderId AND b.productId <> a.productId GROUP BY a.productId, b.productId;
END //

-- Visits are kept for 30 days.
CREATE PROCEDURE RENBELIX_UserTrack_DailyCleanUp()
BEGIN
    DELETE FROM RENBELIX_UserTrack WHERE created < NOW() - INTERVAL 30 DAY;
END //

CREATE PROCEDURE RENBELIX_Attribute_GetAll()
BEGIN
    SELECT a.attributeId, a.name, a.isRequired FROM RENBELIX_Attribute a ORDER BY a.sortOrder, a.name;
END //

CREATE PROCEDURE RENBELIX_Attribute_Get(IN attributeId INT)
BEGIN
    SELECT a.attributeId, a.name, a.isRequired FROM RENBELIX_Attribute a WHERE a.attributeId = attributeId;
END //

CREATE PROCEDURE RENBELIX_Attribute_Add(IN name VARCHAR(100), IN displayName VARCHAR(100), IN isRequired BOOLEAN, IN selectionTypeId INT,
    IN sortOrder INT)
BEGIN
    INSERT INTO RENBELIX_Attribute (name, displayName, isRequired, selectionTypeId, sortOrder)
    VALUES (name, displayName, isRequired, selectionTypeId, sortOrder);
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_BulkImport_GetNew()
BEGIN
    SELECT b.bulkImportId, b.data FROM RENBELIX_BulkImport b WHERE b.completed IS NULL ORDER BY b.bulkImportId;
END //

CREATE PROCEDURE RENBELIX_BulkImport_MarkAsCompleted(IN bulkImportId INT, IN total INT, IN successful INT, IN log LONGTEXT)
BEGIN
    UPDATE RENBELIX_BulkImport b SET b.completed = NOW(), b.total = total, b.successful = successful, b.log = log
    WHERE b.bulkImportId = bulkImportId;
END //

CREATE PROCEDURE RENBELIX_Email_GetSomeForSending()
BEGIN
    SELECT e.emailId, e.toAddress, e.templateName, e.emailCampaignId, e.htmlId FROM RENBELIX_Email e WHERE e.sent IS NULL
    ORDER BY e.emailId LIMIT 100;
END //

CREATE PROCEDURE RENBELIX_Email_MarkSent(IN emailId INT)
BEGIN
    UPDATE RENBELIX_Email e SET e.sent = NOW() WHERE e.emailId = emailId;
END //

CREATE PROCEDURE RENBELIX_EmailCampaign_Get(IN emailCampaignId INT)
BEGIN
    SELECT c.emailCampaignId, c.name, c.templateName FROM RENBELIX_EmailCampaign c WHERE c.emailCampaignId = emailCampaignId;
END //

CREATE PROCEDURE RENBELIX_UserInfo_Get(IN userId INT)
BEGIN
    SELECT u.userId, COALESCE(u.userAlias, u.userName) AS userAlias FROM RENBELIX_User u WHERE u.userId = userId;
END //

CREATE PROCEDURE RENBELIX_Product_AllProductCount()
BEGIN
    SELECT COUNT(*) FROM RENBELIX_Product p WHERE p.statusId = 1;
END //

-- One page of the active products matching a condition (in stock unless showOutofStock), ordered as asked.
CREATE PROCEDURE RENBELIX_Product_Page(IN condition_ LONGTEXT, IN orderBy LONGTEXT, IN showOutofStock BOOLEAN, IN productsPerPage INT,
    IN rowIndex INT, IN manufacturer VARCHAR(150), IN priceFrom DECIMAL(19,4), IN priceTo DECIMAL(19,4), OUT total INT)
BEGIN
    SET @showOutofStock = showOutofStock, @manufacturer = manufacturer, @priceFrom = priceFrom, @priceTo = priceTo;
    SET @filter = CONCAT(' FROM RENBELIX_Product p JOIN RENBELIX_Manufacturer m ON m.manufacturerId = p.manufacturerId WHERE p.statusId = 1',
        ' AND (COALESCE(@showOutofStock, TRUE) OR p.quantity IS NULL OR p.quantity > 0)',
        ' AND (@manufacturer IS NULL OR m.name = @manufacturer)',
        ' AND (@priceFrom IS NULL OR COALESCE(p.salePrice, p.price) >= @priceFrom) AND (@priceTo IS NULL OR COALESCE(p.salePrice, p.price) <= @priceTo)',
        ' AND ', condition_);
    CALL RENBELIX_Product_Ids();
    SET @sql = CONCAT('SELECT COUNT(*) INTO @total', @filter);
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SET total = @total;
    SET @sql = CONCAT('INSERT INTO tmp_product_ids (productId) SELECT p.productId', @filter, ' ORDER BY ', orderBy, ', p.productId LIMIT ',
        GREATEST(COALESCE(rowIndex, 0), 0), ', ', GREATEST(COALESCE(productsPerPage, 10), 0));
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    CALL RENBELIX_Product_Result(FALSE);
END //

-- A category path ("Apparel") takes its subcategories' products too.
CREATE FUNCTION RENBELIX_InCategoryPath() RETURNS LONGTEXT DETERMINISTIC
    RETURN 'EXISTS (SELECT 1 FROM RENBELIX_Product_Category pc JOIN RENBELIX_Category c ON c.categoryId = pc.categoryId WHERE pc.productId = p.productId AND (c.fullPath = @categoryPath OR c.fullPath LIKE CONCAT(@categoryPath, ''/%'')))' //

CREATE FUNCTION RENBELIX_FeaturedOrder() RETURNS LONGTEXT DETERMINISTIC
    RETURN '(SELECT MIN(IF(pc.isFeatured, pc.featuredSortOrder, 2147483647)) FROM RENBELIX_Product_Category pc WHERE pc.productId = p.productId), p.sortOrder' //

CREATE PROCEDURE RENBELIX_Product_GetByCategoryPath_OrderByFeatured(IN CategoryPath VARCHAR(1000), IN showOutofStock BOOLEAN, IN ProductsPerPage INT,
    IN rowIndex INT, IN Manufacturer VARCHAR(150), IN PriceFrom DECIMAL(19,4), IN PriceTo DECIMAL(19,4), OUT TotalProducts INT)
BEGIN
    SET @categoryPath = CategoryPath;
    CALL RENBELIX_Product_Page(RENBELIX_InCategoryPath(), RENBELIX_FeaturedOrder(), showOutofStock, ProductsPerPage, rowIndex, Manufacturer,
        PriceFrom, PriceTo, TotalProducts);
END //

CREATE PROCEDURE RENBELIX_Product_GetByCategoryPath_OrderByProductName(IN CategoryPath VARCHAR(1000), IN showOutofStock BOOLEAN,
    IN ProductsPerPage INT, IN rowIndex INT, IN Manufacturer VARCHAR(150), IN PriceFrom DECIMAL(19,4), IN PriceTo DECIMAL(19,4),
    IN `ASC` BOOLEAN, OUT TotalProducts INT)
BEGIN
    SET @categoryPath = CategoryPath;
    CALL RENBELIX_Product_Page(RENBELIX_InCategoryPath(), IF(COALESCE(`ASC`, TRUE), 'p.productName', 'p.productName DESC'), showOutofStock,
        ProductsPerPage, rowIndex, Manufacturer, PriceFrom, PriceTo, TotalProducts);
END //

CREATE PROCEDURE RENBELIX_Product_GetByCategoryPath_OrderByPrice(IN CategoryPath VARCHAR(1000), IN showOutofStock BOOLEAN,
    IN ProductsPerPage INT, IN rowIndex INT, IN Manufacturer VARCHAR(150), IN PriceFrom DECIMAL(19,4), IN PriceTo DECIMAL(19,4),
    IN `ASC` BOOLEAN, OUT TotalProducts INT)
BEGIN
    SET @categoryPath = CategoryPath;
    CALL RENBELIX_Product_Page(RENBELIX_InCategoryPath(), IF(COALESCE(`ASC`, TRUE), 'COALESCE(p.salePrice, p.price)', 'COALESCE(p.salePrice, p.price) DESC'),
        showOutofStock, ProductsPerPage, rowIndex, Manufacturer, PriceFrom, PriceTo, TotalProducts);
END //

-- List types (ProductListType): 0 featured in a category, 1 new (created in the last 60 days), 2 on sale.
CREATE FUNCTION RENBELIX_InListType() RETURNS LONGTEXT DETERMINISTIC
    RETURN 'CASE @listType WHEN 0 THEN EXISTS (SELECT 1 FROM RENBELIX_Product_Category pc WHERE pc.productId = p.productId AND pc.isFeatured) WHEN 1 THEN p.timeCreated >= NOW() - INTERVAL 60 DAY WHEN 2 THEN p.salePrice IS NOT NULL ELSE FALSE END' //

CREATE PROCEDURE RENBELIX_Product_GetByListType_OrderByFeatured(IN listType INT, IN showOutofStock BOOLEAN, IN ProductsPerPage INT,
    IN rowIndex INT, IN Manufacturer VARCHAR(150), IN PriceFrom DECIMAL(19,4), IN PriceTo DECIMAL(19,4), OUT TotalProducts INT)
BEGIN
    SET @listType = listType;
    CALL RENBELIX_Product_Page(RENBELIX_InListType(), RENBELIX_FeaturedOrder(), showOutofStock, ProductsPerPage, rowIndex, Manufacturer,
        PriceFrom, PriceTo, TotalProducts);
END //

CREATE PROCEDURE RENBELIX_Product_GetByListType_OrderByProductName(IN listType INT, IN showOutofStock BOOLEAN, IN ProductsPerPage INT,
    IN rowIndex INT, IN Manufacturer VARCHAR(150), IN PriceFrom DECIMAL(19,4), IN PriceTo DECIMAL(19,4), IN `ASC` BOOLEAN, OUT TotalProducts INT)
BEGIN
    SET @listType = listType;
    CALL RENBELIX_Product_Page(RENBELIX_InListType(), IF(COALESCE(`ASC`, TRUE), 'p.productName', 'p.productName DESC'), showOutofStock,
        ProductsPerPage, rowIndex, Manufacturer, PriceFrom, PriceTo, TotalProducts);
END //

CREATE PROCEDURE RENBELIX_Product_GetByListType_OrderByPrice(IN listType INT, IN showOutofStock BOOLEAN, IN ProductsPerPage INT,
    IN rowIndex INT, IN Manufacturer VARCHAR(150), IN PriceFrom DECIMAL(19,4), IN PriceTo DECIMAL(19,4), IN `ASC` BOOLEAN, OUT TotalProducts INT)
BEGIN
    SET @listType = listType;
    CALL RENBELIX_Product_Page(RENBELIX_InListType(), IF(COALESCE(`ASC`, TRUE), 'COALESCE(p.salePrice, p.price)', 'COALESCE(p.salePrice, p.price) DESC'),
        showOutofStock, ProductsPerPage, rowIndex, Manufacturer, PriceFrom, PriceTo, TotalProducts);
END //

CREATE PROCEDURE RENBELIX_Product_Search(IN categoryId INT, IN keywords VARCHAR(500), IN productsPerPage INT, IN rowIndex INT,
    IN orderBy VARCHAR(50), IN `asc` BOOLEAN, IN showOutofStock BOOLEAN, OUT totalProducts INT)
BEGIN
    SET @categoryId = categoryId, @keywords = keywords;
    CALL RENBELIX_Product_Page(CONCAT('(@categoryId IS NULL OR EXISTS (SELECT 1 FROM RENBELIX_Product_Category pc JOIN RENBELIX_Category c ',
            'ON c.categoryId = pc.categoryId JOIN RENBELIX_Category parent ON c.fullPath = parent.fullPath OR c.fullPath LIKE CONCAT(parent.fullPath, ''/%'') ',
            'WHERE pc.productId = p.productId AND parent.categoryId = @categoryId)) ',
            'AND (@keywords IS NULL OR MATCH(p.sku, p.productName, p.shortDescription) AGAINST (@keywords IN BOOLEAN MODE))'),
        CONCAT(CASE LOWER(COALESCE(orderBy, '')) WHEN 'price' THEN 'COALESCE(p.salePrice, p.price)' WHEN 'sku' THEN 'p.sku'
            WHEN 'timecreated' THEN 'p.timeCreated' ELSE 'p.productName' END, IF(COALESCE(`asc`, TRUE), '', ' DESC')),
        showOutofStock, productsPerPage, rowIndex, NULL, NULL, NULL, totalProducts);
END //

-- Product reviews: a page of the reviews, then the reviewed products' tables.
CREATE PROCEDURE RENBELIX_Product_Review_Result(IN condition_ LONGTEXT, IN orderBy LONGTEXT, IN rowsPerPage INT, IN rowIndex INT, OUT total INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_review_ids;
    CREATE TEMPORARY TABLE tmp_review_ids (position INT AUTO_INCREMENT PRIMARY KEY, productReviewId INT NOT NULL);
    SET @sql = CONCAT('SELECT COUNT(*) INTO @total FROM RENBELIX_Product_Review r JOIN RENBELIX_Product p ON p.productId = r.productId WHERE ', condition_);
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SET total = @total;
    SET @sql = CONCAT('INSERT INTO tmp_review_ids (productReviewId) SELECT r.productReviewId FROM RENBELIX_Product_Review r ',
        'JOIN RENBELIX_Product p ON p.productId = r.productId WHERE ', condition_, ' ORDER BY ', orderBy, ', r.productReviewId DESC LIMIT ',
        GREATEST(COALESCE(rowIndex, 0), 0), ', ', GREATEST(COALESCE(rowsPerPage, 2147483647), 0));
    PREPARE s FROM @sql; EXECUTE s; DEALLOCATE PREPARE s;
    SELECT r.productReviewId, r.productId, r.productReviewStatusId, r.userId, r.rating, r.nickname, r.title, r.comments, r.created
        FROM RENBELIX_Product_Review r JOIN tmp_review_ids t ON t.productReviewId = r.productReviewId ORDER BY t.position;
    CALL RENBELIX_Product_Ids();
    INSERT INTO tmp_product_ids (productId) SELECT DISTINCT r.productId FROM RENBELIX_Product_Review r
        JOIN tmp_review_ids t ON t.productReviewId = r.productReviewId;
    CALL RENBELIX_Product_Result(FALSE);
END //

-- Status 2 is an approved review, the ones the store shows.
CREATE PROCEDURE RENBELIX_Product_Review_Get(IN productId INT)
BEGIN
    DECLARE total INT;
    SET @productId = productId;
    CALL RENBELIX_Product_Review_Result('r.productId = @productId AND r.productReviewStatusId = 2', 'r.created DESC', NULL, 0, total);
END //

CREATE PROCEDURE RENBELIX_Product_Review_GetAll(IN productReviewStatusId INT, IN rowsPerPage INT, IN rowIndex INT, IN showOutofStock BOOLEAN,
    IN orderBy VARCHAR(50), IN `asc` BOOLEAN, OUT total INT)
BEGIN
    SET @status = productReviewStatusId, @showOutofStock = showOutofStock;
    CALL RENBELIX_Product_Review_Result('(@status IS NULL OR @status = 0 OR r.productReviewStatusId = @status) AND (COALESCE(@showOutofStock, TRUE) OR p.quantity IS NULL OR p.quantity > 0)',
        CONCAT(CASE LOWER(COALESCE(orderBy, '')) WHEN 'rating' THEN 'r.rating' WHEN 'productname' THEN 'p.productName' WHEN 'nickname' THEN 'r.nickname'
            ELSE 'r.created' END, IF(orderBy IS NULL OR `asc` = FALSE, ' DESC', '')), rowsPerPage, rowIndex, total);
END //

CREATE PROCEDURE RENBELIX_Product_Review_GetByCategory(IN categoryPath VARCHAR(1000), IN showOutofStock BOOLEAN)
BEGIN
    DECLARE total INT;
    SET @categoryPath = categoryPath, @showOutofStock = showOutofStock;
    CALL RENBELIX_Product_Review_Result(CONCAT('r.productReviewStatusId = 2 AND (COALESCE(@showOutofStock, TRUE) OR p.quantity IS NULL OR ',
        'p.quantity > 0) AND ', RENBELIX_InCategoryPath()), 'r.created DESC', NULL, 0, total);
END //

CREATE PROCEDURE RENBELIX_Product_Review_Add(IN userName VARCHAR(256), IN productId INT, IN title VARCHAR(256), IN rating INT,
    IN comments LONGTEXT, IN nickname VARCHAR(100), IN created DATETIME)
BEGIN
    DECLARE id INT;
    CALL RENBELIX_User_Ensure(userName, NULL, id);
    INSERT INTO RENBELIX_Product_Review (productId, userId, productReviewStatusId, rating, nickname, title, comments, created)
        VALUES (productId, id, 1, rating, nickname, title, comments, COALESCE(created, NOW()));
    SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE RENBELIX_Product_Review_Update(IN productReviewId INT, IN productReviewStatusId INT, IN title VARCHAR(256), IN rating INT,
    IN comments LONGTEXT, IN nickname VARCHAR(100))
BEGIN
    UPDATE RENBELIX_Product_Review r SET r.productReviewStatusId = productReviewStatusId, r.title = title, r.rating = rating,
        r.comments = comments, r.nickname = nickname WHERE r.productReviewId = productReviewId;
END //

CREATE PROCEDURE RENBELIX_Product_Review_UpdateStatus(IN productReviewId INT, IN productReviewStatusId INT)
BEGIN
    UPDATE RENBELIX_Product_Review r SET r.productReviewStatusId = productReviewStatusId WHERE r.productReviewId = productReviewId;
END //

CREATE PROCEDURE RENBELIX_Product_Review_Delete(IN productReviewId INT)
BEGIN
    DELETE r FROM RENBELIX_Product_Review r WHERE r.productReviewId = productReviewId;
END //

DELIMITER ;

-- The lookup rows that the code's constants and enums name.
INSERT INTO RENBELIX_OrderStatus_lkp (orderStatusId, name) VALUES (1, 'Order Received'), (2, 'Credit Card Authorization'),
    (3, 'Credit Card Capture'), (4, 'Gift Certificate Creation'), (5, 'Shipping'), (6, 'Recurring Billing Update'), (7, 'Completed'),
    (10, 'Google Checkout Authorization'), (11, 'Google Checkout Ship and Archive'), (18, 'Awaiting PayPal Payment'),
    (25, 'PayPal Express Capture'), (90, 'Canceled'), (99, 'Problem');
INSERT INTO RENBELIX_CheckoutPaymentType_lkp (checkoutPaymentTypeId, type) VALUES (1, 'CreditCard'), (2, 'PaypalExpress'),
    (3, 'GoogleCheckout'), (4, 'Null'), (5, 'PaypalStandard'), (6, 'OfflineCreditCard'), (7, 'OfflinePayment');
INSERT INTO RENBELIX_CreditCard_Type_lkp (creditCardTypeId, type, shortType, enabled) VALUES (1, 'Visa', 'VI', TRUE),
    (2, 'MasterCard', 'MC', TRUE), (3, 'American Express', 'AX', TRUE), (4, 'Discover', 'DI', TRUE);
INSERT INTO RENBELIX_ProductType_lkp (productTypeId, productType) VALUES (1, 'General'), (2, 'Registration Code (auto generated)'),
    (3, 'Gift Certificate'), (4, 'License Key (auto generated)');
INSERT INTO RENBELIX_Product_Status_lkp (statusId, status) VALUES (1, 'Active'), (2, 'Inactive');
INSERT INTO RENBELIX_Product_Review_Status_lkp (productReviewStatusId, status) VALUES (1, 'Pending'), (2, 'Approved'), (3, 'Rejected');
INSERT INTO RENBELIX_TaxType_lkp (taxTypeId, type, isExempt) VALUES (1, 'Taxable', FALSE), (2, 'Tax Exempt', TRUE);
INSERT INTO RENBELIX_ShipType_lkp (shipTypeId, type, isDownloadable) VALUES (1, 'Ship', FALSE), (2, 'Download/Service', TRUE);
INSERT INTO RENBELIX_OrderPipeline_Processor (orderPipelineProcessorId, name, orderStatusIdSource, isDownloadBypass, isWebDriven, displayName)
VALUES (1, 'OrderEmail', 1, FALSE, FALSE, 'Send order e-mail'), (2, 'CreditCardAuthorization', 2, FALSE, FALSE, 'Authorize credit card'),
    (3, 'CreditCardCapture', 3, FALSE, TRUE, 'Capture credit card'), (4, 'CreateGiftCertificate', 4, FALSE, FALSE, 'Create gift certificates'),
    (5, 'Ship', 5, TRUE, TRUE, 'Ship order'), (6, 'RecurringBillingUpdate', 6, FALSE, FALSE, 'Update recurring billing'),
    (10, 'GoogleCheckout', 10, FALSE, FALSE, 'Charge Google Checkout order'),
    (11, 'GoogleCheckoutShip', 11, FALSE, FALSE, 'Ship and archive Google Checkout order'), (25, 'PaypalExpress', 25, FALSE, FALSE, 'Capture PayPal payment');
INSERT INTO RENBELIX_Country_lkp (countryId, name, codeISO3166, sortOrder) VALUES (1, 'United States', 'US', 1), (2, 'Canada', 'CA', 2),
    (3, 'United Kingdom', 'GB', 3), (4, 'Ireland', 'IE', 4), (5, 'Germany', 'DE', 5), (6, 'France', 'FR', 6), (7, 'Australia', 'AU', 7);
INSERT INTO RENBELIX_ShipCarrier_lkp (carrierId, name, trackingUrlFormat) VALUES
    (1, 'UPS', 'http://wwwapps.ups.com/WebTracking/track?trackNums={0}'), (2, 'USPS', 'http://trkcnfrm1.smi.usps.com/PTSInternetWeb/InterLabelInquiry.do?origTrackNum={0}'),
    (3, 'FedEx', 'http://www.fedex.com/Tracking?tracknumbers={0}');
INSERT INTO RENBELIX_Block_Type_lkp (blockTypeId, type, virtualPath) VALUES (1, 'BlockContainer', '~/Blocks/BlockContainer.ascx'),
    (2, 'PageBlockContainer', '~/Blocks/PageBlockContainer.ascx'), (3, 'Html', '~/Blocks/Html.ascx');
