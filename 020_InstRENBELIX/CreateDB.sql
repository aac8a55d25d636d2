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

DELIMITER ;
