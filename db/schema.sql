-- The Project_Monitor database (SQL Server T-SQL). Batches are separated by GO.

-- Companies, employees and projects ------------------------------------------------------------
CREATE TABLE EmployeeMaster (
    EID int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    EName nvarchar(100) NULL,
    ECode nvarchar(50) NULL,
    EUname nvarchar(100) NULL,
    EPwd nvarchar(100) NULL,
    ESentTo nvarchar(500) NULL,
    Type nvarchar(20) NULL,
    EEmail nvarchar(100) NULL,
    EMobile nvarchar(20) NULL
)
GO
CREATE TABLE ClientMaster (
    CID int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    CName nvarchar(200) NULL
)
GO
CREATE TABLE Project_master (
    PrID int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    PName nvarchar(200) NULL,
    project_status int NULL,
    projectmanager_id int NULL,
    c_id int NULL
)
GO
CREATE TABLE ProjectMain_stages (
    Mainstage_ID int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    prid int NOT NULL,
    Mainstage_name nvarchar(200) NULL,
    per_days_percentages decimal(10,2) NULL,
    mainstage_progress_percentages decimal(10,2) NULL
)
GO
CREATE TABLE mainstage_per_cost (
    id int IDENTITY(1,1) PRIMARY KEY,
    mainstage_id int NOT NULL,
    prid int NOT NULL,
    mainstage_percentage decimal(10,2) NULL,
    mainstage_cost decimal(18,2) NULL
)
GO
CREATE TABLE Project_Sub_stages (
    substage_id int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    Prid int NOT NULL,
    Mainstage_ID int NOT NULL,
    sub_stage_desc nvarchar(200) NULL,
    start_date datetime NULL,
    PDC_date datetime NULL,
    total_days int NULL,
    emp_id int NULL,
    approve_status int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Work_progress (
    wp_id int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    Empid int NULL,
    substage_id int NULL,
    progress_percentages decimal(10,2) NULL,
    add_date datetime NULL,
    daily_expenses_cost int NULL,
    daily_expenses_description nvarchar(500) NULL,
    daily_travel_cost int NULL,
    daily_travel_description nvarchar(500) NULL,
    daily_mtrl_cost int NULL,
    daily_mtrl_description nvarchar(500) NULL,
    TotalExpenses decimal(18,2) NULL
)
GO
CREATE TABLE uploaddocuments (
    doc_id int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    UploadedEID int NULL,
    DocumentName nvarchar(200) NULL,
    FilePath nvarchar(500) NULL
)
GO

-- Tasks and sub-stage approval -------------------------------------------------------------------
CREATE TABLE Task_master (
    task_id int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    emp_id int NOT NULL,
    task_desc nvarchar(500) NULL,
    start_date datetime NULL,
    end_date datetime NULL,
    added_by_admin bit NOT NULL DEFAULT 0,
    add_date datetime NULL DEFAULT (getdate())
)
GO
CREATE TABLE task_employee_info (
    emp_id int PRIMARY KEY,
    user_id int NOT NULL,
    admin_added_task int NOT NULL DEFAULT 0
)
GO
CREATE PROCEDURE select_task_list_admin_added
    @User_id bigint,
    @emp_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT t.task_id, t.task_desc, CONVERT(varchar(10), t.start_date, 103) AS start_date,
           CONVERT(varchar(10), t.end_date, 103) AS end_date, e.EName
    FROM Task_master t INNER JOIN EmployeeMaster e ON e.EID = t.emp_id
    WHERE t.user_id = @User_id AND t.emp_id = @emp_id AND t.added_by_admin = 1
    ORDER BY t.task_id DESC
END
GO
CREATE PROCEDURE sp_select_sub_stages_not_approved
    @User_id bigint,
    @emp_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT p.PName, m.Mainstage_name, s.sub_stage_desc, CONVERT(varchar(10), s.start_date, 103) AS start_date,
           CONVERT(varchar(10), s.PDC_date, 103) AS PDC_date
    FROM Project_Sub_stages s
    INNER JOIN ProjectMain_stages m ON m.Mainstage_ID = s.Mainstage_ID
    INNER JOIN Project_master p ON p.PrID = s.Prid
    WHERE s.user_id = @User_id AND s.emp_id = @emp_id AND s.approve_status = 0
    ORDER BY s.substage_id
END
GO

-- Enquiry end statuses ---------------------------------------------------------------------------
CREATE TABLE tb_Enquiry_end_status (
    status_id int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    Status_Name nvarchar(100) NULL,
    Status_value int NULL,
    status_desc nvarchar(500) NULL
)
GO
CREATE PROCEDURE sp_inser_Enquiry_end_status
    @Status_value int,
    @Status_Name nvarchar(100),
    @status_desc nvarchar(500),
    @user_id int
AS
    INSERT INTO tb_Enquiry_end_status (user_id, Status_Name, Status_value, status_desc)
    VALUES (@user_id, @Status_Name, @Status_value, @status_desc)
GO
CREATE PROCEDURE sp_select_Enquiry_end_status
    @user_id int
AS
BEGIN
    SET NOCOUNT ON
    SELECT status_id, Status_Name, Status_value, status_desc
    FROM tb_Enquiry_end_status WHERE user_id = @user_id ORDER BY status_id
END
GO
