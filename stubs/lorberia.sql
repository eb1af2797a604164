-- Stand-in database: MariaDB in place of the core-banking SQL Server databases (BrilaBexFundManager
-- and MobileApproval, both pointed here). It creates the tables the entity classes map, the reference
-- rows the code reads by fixed key, and the stored procedures the contexts call.
CREATE DATABASE IF NOT EXISTS lorberia;
CREATE USER IF NOT EXISTS 'lorberia'@'localhost' IDENTIFIED BY 'lorberia';
CREATE USER IF NOT EXISTS 'lorberia'@'127.0.0.1' IDENTIFIED BY 'lorberia';
GRANT ALL ON lorberia.* TO 'lorberia'@'localhost';
GRANT ALL ON lorberia.* TO 'lorberia'@'127.0.0.1';
USE lorberia;

CREATE TABLE IF NOT EXISTS ts_FinanceCurrentDate (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CurrentDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS ts_Banking_CustomerAccountType (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    AccountType VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS ts_Banking_Customers (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CCode VARCHAR(20),
    CusTypeS VARCHAR(10),
    CTName VARCHAR(50),
    CCDate DATETIME,
    CSName VARCHAR(100),
    CName VARCHAR(100),
    CFName VARCHAR(100),
    CTitle VARCHAR(20),
    FingerPrintID VARCHAR(50),
    CGender VARCHAR(10),
    CMphone VARCHAR(30),
    CHPhone VARCHAR(30),
    CPEmail VARCHAR(100),
    CModeofID VARCHAR(20),
    CCOResidence VARCHAR(100),
    company VARCHAR(10),
    ShortCode VARCHAR(20),
    Approved TINYINT(1),
    DateApproved DATETIME,
    AccountComplete TINYINT(1),
    CCategory VARCHAR(10),
    ApprovedBy VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS ts_Banking_CASAAlerts (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    AccountNo VARCHAR(20),
    Email VARCHAR(100),
    Name VARCHAR(200),
    Phone VARCHAR(30),
    CoyCode VARCHAR(10),
    BrCode VARCHAR(10)
);

CREATE TABLE IF NOT EXISTS ts_Banking_CASA (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    AccountName VARCHAR(300),
    COTCreatedBy VARCHAR(50),
    CoyCode VARCHAR(10),
    Approved TINYINT(1),
    ApprovedBy VARCHAR(50),
    CurrentAcct TINYINT(1),
    DateCreated DATETIME,
    Email TINYINT(1),
    NubanAccountNumber VARCHAR(10),
    ProductAcctNo VARCHAR(20),
    CustCode VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS ts_Finance_Transaction (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ApplicationID VARCHAR(20),
    Approved TINYINT(1),
    ApprovedBy VARCHAR(50),
    BatchRef VARCHAR(50),
    TransactionDate DATETIME,
    TransactionType INT,
    PostedBy VARCHAR(50),
    PostingTime VARCHAR(20),
    ValueDate DATETIME,
    SourceBranch VARCHAR(10),
    DestinationBranch VARCHAR(10),
    Ref VARCHAR(50),
    Miscode VARCHAR(20),
    sCoyCode VARCHAR(10),
    NonBrAccountID VARCHAR(50),
    DebitAmt DECIMAL(18, 2),
    CreditAmt DECIMAL(18, 2),
    AccountID VARCHAR(20),
    LEGTYPE VARCHAR(50),
    Description VARCHAR(500)
);

CREATE TABLE IF NOT EXISTS ts_Finance_CounterpartyTransaction (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Ref VARCHAR(50),
    BatchRef VARCHAR(50),
    TransactionDate DATETIME,
    TransactionType INT,
    UserName VARCHAR(50),
    PostDate DATETIME,
    Branch VARCHAR(10),
    FormNo VARCHAR(50),
    Coy VARCHAR(10),
    GLAccountID VARCHAR(20),
    DebitAmount DECIMAL(18, 2),
    CreditAmount DECIMAL(18, 2),
    IsCleared TINYINT(1),
    CustCode VARCHAR(20),
    ProductCode VARCHAR(20),
    Description VARCHAR(500)
);

CREATE TABLE IF NOT EXISTS ts_Finance_ChartOfAccount (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    AccountID VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS ts_Mis_Info (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MisCode VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS Security_Users (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    StaffName VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS ts_CoyBranch (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    brID VARCHAR(10)
);

CREATE TABLE IF NOT EXISTS ts_CompanyInfo (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    coyID VARCHAR(10)
);

CREATE TABLE IF NOT EXISTS APIRawTransaction (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    TransactionType INT,
    ApplicationId VARCHAR(20),
    Narration VARCHAR(500),
    RefNumber VARCHAR(50),
    Amount DECIMAL(18, 2),
    GLAccount VARCHAR(20),
    PostedBy VARCHAR(50),
    ApprovedBy VARCHAR(50),
    SourceBranch VARCHAR(10),
    MISCOde VARCHAR(20),
    CustomerAccount VARCHAR(20),
    CompanyCode VARCHAR(10),
    CustomerCode VARCHAR(20),
    ProductCode VARCHAR(20),
    IsCustomer TINYINT(1),
    PostLegType VARCHAR(5),
    ValueDate DATETIME,
    DateCreated DATETIME,
    ControlRef VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS aspnet_Users (
    UserId CHAR(36) PRIMARY KEY,
    UserName VARCHAR(256)
);

CREATE TABLE IF NOT EXISTS aspnet_Membership (
    UserId CHAR(36) PRIMARY KEY,
    Password VARCHAR(128),
    PasswordSalt VARCHAR(128)
);

CREATE TABLE IF NOT EXISTS ts_Banking_LoanLease (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProductAcctNo VARCHAR(20),
    CustCode VARCHAR(20),
    ProductName VARCHAR(100),
    CurrentAcct VARCHAR(20),
    Principal DECIMAL(18, 2),
    OutstandingPrincipal DECIMAL(18, 2),
    Rate DECIMAL(18, 4),
    Tenor INT,
    Installments INT,
    PaymentFrequency VARCHAR(20),
    EffectDate DATETIME,
    TerminalDate DATETIME,
    PenalCharge DECIMAL(18, 2) NOT NULL DEFAULT 0,
    OpeningComment VARCHAR(500),
    TempRisk TINYINT(1) NOT NULL DEFAULT 0,
    Approved TINYINT(1) NOT NULL DEFAULT 0,
    ApprovedBy VARCHAR(50),
    DateApproved DATETIME,
    Disapprove TINYINT(1) NOT NULL DEFAULT 0,
    ApprovalComment VARCHAR(500)
);

INSERT INTO ts_FinanceCurrentDate (ID, CurrentDate) VALUES (1, CURDATE())
    ON DUPLICATE KEY UPDATE ID = ID;
INSERT INTO ts_Banking_CustomerAccountType (ID, AccountType) VALUES (1, 'Individual'), (2, 'Corporate')
    ON DUPLICATE KEY UPDATE AccountType = VALUES(AccountType);
-- The opening customer whose code saveCustomer follows, and the opening ledger row whose batch
-- generateBatchNumber follows.
INSERT INTO ts_Banking_Customers (ID, CCode, CSName) VALUES (1, '100010', 'Opening customer')
    ON DUPLICATE KEY UPDATE ID = ID;
INSERT INTO ts_Finance_Transaction (ID, BatchRef, Description) VALUES (1, '0000000000', 'Opening ledger row')
    ON DUPLICATE KEY UPDATE ID = ID;

DELIMITER //

-- The next unused 10-digit number over the current and loan accounts.
CREATE OR REPLACE FUNCTION NextAccountNumber() RETURNS VARCHAR(10) READS SQL DATA
BEGIN
    RETURN LPAD(GREATEST(999999999,
        COALESCE((SELECT MAX(CAST(NubanAccountNumber AS UNSIGNED)) FROM ts_Banking_CASA), 0),
        COALESCE((SELECT MAX(CAST(ProductAcctNo AS UNSIGNED)) FROM ts_Banking_LoanLease), 0)) + 1, 10, '0');
END //

-- p_AccountType names the account class; one numbering serves all classes.
CREATE OR REPLACE PROCEDURE GetNubanAccountNumber(IN p_AccountType VARCHAR(10))
BEGIN
    SELECT NextAccountNumber() AS AccountNumber;
END //

CREATE OR REPLACE PROCEDURE CustomerList()
BEGIN
    SELECT c.ID, c.CCode, c.CTName, c.CTitle, c.CSName, c.CFName, c.CName, c.CGender, c.CMphone, c.CPEmail, c.FingerPrintID,
        (SELECT MIN(a.NubanAccountNumber) FROM ts_Banking_CASA a WHERE a.CustCode = c.CCode) AS NubanAccountNumber
    FROM ts_Banking_Customers c
    ORDER BY c.ID;
END //

-- The code is made as saveCustomer makes one: the first four characters of the last other customer
-- that has a code, then the number after them plus one, at least as wide as that number was.
CREATE OR REPLACE PROCEDURE sp_GenerateCustCode(IN p_CustomerId VARCHAR(20))
BEGIN
    UPDATE ts_Banking_Customers c
    JOIN (SELECT TRIM(CCode) AS LastCode, CAST(SUBSTRING(TRIM(CCode), 5) AS UNSIGNED) + 1 AS NextNumber FROM ts_Banking_Customers
        WHERE ID <> p_CustomerId AND TRIM(CCode) <> '' ORDER BY ID DESC LIMIT 1) last
    SET c.CCode = CONCAT(LEFT(last.LastCode, 4),
        LPAD(last.NextNumber, GREATEST(CHAR_LENGTH(last.LastCode) - 4, CHAR_LENGTH(last.NextNumber)), '0'))
    WHERE c.ID = p_CustomerId;
END //

CREATE OR REPLACE PROCEDURE spd_LoanAccountApplication(IN p_Customer VARCHAR(20), IN p_Amount DECIMAL(18, 2), IN p_Tenor INT,
    IN p_Rate DECIMAL(18, 4), IN p_EffectiveDate DATETIME, IN p_PaymentFrequency VARCHAR(20), IN p_ProductType VARCHAR(100))
BEGIN
    INSERT INTO ts_Banking_LoanLease (ProductAcctNo, CustCode, ProductName, CurrentAcct, Principal, OutstandingPrincipal, Rate,
        Tenor, Installments, PaymentFrequency, EffectDate, TerminalDate)
    SELECT NextAccountNumber(), c.CCode, p_ProductType,
        (SELECT MIN(a.ProductAcctNo) FROM ts_Banking_CASA a WHERE a.CustCode = c.CCode),
        p_Amount, p_Amount, p_Rate, p_Tenor, p_Tenor, p_PaymentFrequency, p_EffectiveDate,
        DATE_ADD(p_EffectiveDate, INTERVAL p_Tenor MONTH)
    FROM ts_Banking_Customers c
    WHERE c.CCode = p_Customer
    LIMIT 1;
END //

DELIMITER ;

-- Monthly installments: equal principal, interest on the balance outstanding at the annual rate.
CREATE OR REPLACE VIEW LoanRepaymentSchedule AS
WITH RECURSIVE s (LoanID, ProductAcctNo, InstallmentNo, DueDate, Principal, Interest, Balance) AS (
    SELECT l.ID, l.ProductAcctNo, 1, DATE_ADD(l.EffectDate, INTERVAL 1 MONTH),
        IF(l.Tenor = 1, l.Principal, ROUND(l.Principal / l.Tenor, 2)),
        ROUND(l.Principal * l.Rate / 1200, 2),
        IF(l.Tenor = 1, 0, l.Principal - ROUND(l.Principal / l.Tenor, 2))
    FROM ts_Banking_LoanLease l
    WHERE l.Tenor > 0
    UNION ALL
    SELECT s.LoanID, s.ProductAcctNo, s.InstallmentNo + 1, DATE_ADD(l.EffectDate, INTERVAL s.InstallmentNo + 1 MONTH),
        IF(s.InstallmentNo + 1 = l.Tenor, s.Balance, ROUND(l.Principal / l.Tenor, 2)),
        ROUND(s.Balance * l.Rate / 1200, 2),
        IF(s.InstallmentNo + 1 = l.Tenor, 0, s.Balance - ROUND(l.Principal / l.Tenor, 2))
    FROM s
    JOIN ts_Banking_LoanLease l ON l.ID = s.LoanID
    WHERE s.InstallmentNo < l.Tenor
)
SELECT LoanID, ProductAcctNo, InstallmentNo, DueDate, Principal, Interest, Balance FROM s;

DELIMITER //

CREATE OR REPLACE PROCEDURE spd_ViewRepaymentSchedule(IN p_AccountNo VARCHAR(20))
BEGIN
    SELECT DueDate, Principal, Interest, Balance
    FROM LoanRepaymentSchedule
    WHERE ProductAcctNo = p_AccountNo
    ORDER BY InstallmentNo;
END //

-- Defaulted amount: the installments due by the current finance date less what was credited to the
-- loan account.
CREATE OR REPLACE PROCEDURE spd_Banking_CreditStatusByBVN(IN p_BVN VARCHAR(50))
BEGIN
    SELECT l.ProductAcctNo, TRIM(CONCAT_WS(' ', c.CSName, c.CFName, c.CName)) AS Customer, l.OutstandingPrincipal, l.Tenor,
        l.EffectDate AS EffectiveDate, l.Rate, l.TerminalDate, c.FingerPrintID AS BVN, l.Principal AS Amount_Disbused,
        GREATEST(0,
            COALESCE((SELECT SUM(s.Principal + s.Interest) FROM LoanRepaymentSchedule s
                WHERE s.LoanID = l.ID AND s.DueDate <= (SELECT MAX(CurrentDate) FROM ts_FinanceCurrentDate)), 0)
            - COALESCE((SELECT SUM(t.CreditAmount) FROM ts_Finance_CounterpartyTransaction t WHERE t.CustCode = l.ProductAcctNo), 0))
            AS Defaulted_Amount,
        l.PenalCharge AS Penal_Charge
    FROM ts_Banking_LoanLease l
    JOIN ts_Banking_Customers c ON c.CCode = l.CustCode
    WHERE c.FingerPrintID = p_BVN
    ORDER BY l.ID;
END //

-- The loan account's postings in order, each with the balance (debits less credits) before and after it.
CREATE OR REPLACE PROCEDURE sp_LoanStatementforAPI(IN p_AccountNo VARCHAR(20))
BEGIN
    SELECT TransactionDate, PostDate, ProductName, ProductCode, ProductAcctNo, CustCode, Description, DebitAmount, CreditAmount,
        BrCode, CoyCode, DoneBy, Balance - Movement AS OpeningBalance, endBalance, Balance,
        endBalance - PendingDebit AS AvailableBalance, PendingCredit, PendingDebit, endBalance AS LedgerBalance
    FROM (
        SELECT t.ID, t.TransactionDate, t.PostDate, l.ProductName, t.ProductCode, l.ProductAcctNo, l.CustCode, t.Description,
            t.DebitAmount, t.CreditAmount, t.Branch AS BrCode, t.Coy AS CoyCode, t.UserName AS DoneBy,
            COALESCE(t.DebitAmount, 0) - COALESCE(t.CreditAmount, 0) AS Movement,
            SUM(COALESCE(t.DebitAmount, 0) - COALESCE(t.CreditAmount, 0)) OVER (ORDER BY t.TransactionDate, t.ID) AS Balance,
            SUM(COALESCE(t.DebitAmount, 0) - COALESCE(t.CreditAmount, 0)) OVER () AS endBalance,
            SUM(IF(t.IsCleared, 0, COALESCE(t.CreditAmount, 0))) OVER () AS PendingCredit,
            SUM(IF(t.IsCleared, 0, COALESCE(t.DebitAmount, 0))) OVER () AS PendingDebit
        FROM ts_Finance_CounterpartyTransaction t
        JOIN ts_Banking_LoanLease l ON l.ProductAcctNo = t.CustCode
        WHERE t.CustCode = p_AccountNo
    ) postings
    ORDER BY TransactionDate, ID;
END //

DELIMITER ;
