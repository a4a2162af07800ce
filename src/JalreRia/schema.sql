-- The local table that IOT_SET fills, the production table that Run copies it into, and the three
-- stored procedures that DXProc calls (one parameter p_NAME per member of PCOUNT).
SET NAMES utf8mb4;

CREATE TABLE IF NOT EXISTS IOT_PCOUNT (
    id       BIGINT AUTO_INCREMENT PRIMARY KEY,
    ip       VARCHAR(45) NOT NULL,
    type     VARCHAR(10) NOT NULL,
    cnt      INT NOT NULL DEFAULT 0,
    val_temp DOUBLE NOT NULL DEFAULT 0,
    val_hum  DOUBLE NOT NULL DEFAULT 0,
    rcvdt    DATETIME NOT NULL,
    sent     TINYINT NOT NULL DEFAULT 0,
    KEY ix_unsent (sent, rcvdt)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS selvozo_생산관리_P_IOTData (
    ip       VARCHAR(45) NOT NULL,
    type     VARCHAR(10) NOT NULL,
    cnt      INT NOT NULL,
    val_temp DOUBLE NOT NULL,
    val_hum  DOUBLE NOT NULL,
    cdt      DATETIME NOT NULL
) DEFAULT CHARSET = utf8mb4;

DROP PROCEDURE IF EXISTS IOT_SET;
DROP PROCEDURE IF EXISTS IOT_GET;
DROP PROCEDURE IF EXISTS IOT_SET2;

DELIMITER //

CREATE PROCEDURE IOT_SET(p_ip VARCHAR(45), p_type VARCHAR(10), p_cnt INT, p_val_temp DOUBLE, p_val_hum DOUBLE, p_rcvdt DATETIME)
BEGIN
    INSERT INTO IOT_PCOUNT (ip, type, cnt, val_temp, val_hum, rcvdt)
    VALUES (p_ip, p_type, p_cnt, p_val_temp, p_val_hum, p_rcvdt);
END //

CREATE PROCEDURE IOT_GET(p_ip VARCHAR(45), p_type VARCHAR(10), p_cnt INT, p_val_temp DOUBLE, p_val_hum DOUBLE, p_rcvdt DATETIME)
BEGIN
    SELECT ip, type, cnt, val_temp, val_hum, rcvdt
      FROM IOT_PCOUNT
     WHERE sent = 0 AND rcvdt <= p_rcvdt
     ORDER BY rcvdt, id;
END //

CREATE PROCEDURE IOT_SET2(p_ip VARCHAR(45), p_type VARCHAR(10), p_cnt INT, p_val_temp DOUBLE, p_val_hum DOUBLE, p_rcvdt DATETIME)
BEGIN
    UPDATE IOT_PCOUNT SET sent = 1
     WHERE sent = 0 AND ip = p_ip AND type = p_type AND rcvdt = p_rcvdt
     ORDER BY id
     LIMIT 1;
END //

DELIMITER ;
