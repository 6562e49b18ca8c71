-- Database schema of the automatic weighing system (MariaDB / MySQL).
-- Create the database first, e.g. CREATE DATABASE autoweighing CHARACTER SET utf8mb4; then load this file into it.

CREATE TABLE t_MFG_AlarmRecord (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  AlarmGroup VARCHAR(50),
  AlarmCode VARCHAR(50),
  WorkOrderNo VARCHAR(50),
  Batch INT,
  AlarmTime DATETIME DEFAULT CURRENT_TIMESTAMP
);
