-- TalraFen's database: the service log that Service1 writes through two stored procedures.
CREATE DATABASE IF NOT EXISTS talrafen;
CREATE USER IF NOT EXISTS 'talrafen'@'localhost' IDENTIFIED BY 'talrafen';
GRANT ALL PRIVILEGES ON talrafen.* TO 'talrafen'@'localhost';
USE talrafen;

CREATE TABLE IF NOT EXISTS ServiceLog (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    RequestUri VARCHAR(500),
    RequestMessage LONGTEXT,
    ResMessage LONGTEXT,
    CreatedOn DATETIME DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
CREATE OR REPLACE PROCEDURE sp_TPA_InsertServiceLog(IN RequestUri VARCHAR(500), IN RequestMessage LONGTEXT)
BEGIN
    INSERT INTO ServiceLog (RequestUri, RequestMessage) VALUES (RequestUri, RequestMessage);
    SELECT LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE SP_UpdateLogs(IN Id INT, IN ResMessage LONGTEXT)
BEGIN
    UPDATE ServiceLog SET ServiceLog.ResMessage = ResMessage WHERE ServiceLog.Id = Id;
END //
DELIMITER ;
