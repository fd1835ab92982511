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

-- Enquiry page: lists (Employee_company_list, New_Area_master_domestic, Area) ----------------------
-- States, districts and cities by name; areas (regions) of a main region; the company's own state
-- and district codes per area and state; its customers with their persons; its products (one row
-- per model); the places and products assigned to each employee (comma-separated id lists).
CREATE TABLE States (
    StateId int IDENTITY(1,1) PRIMARY KEY,
    StateName nvarchar(100) NULL
)
GO
CREATE TABLE Region (
    AreaID int IDENTITY(1,1) PRIMARY KEY,
    AreaName nvarchar(100) NULL,
    MainRegion nvarchar(10) NULL
)
GO
CREATE TABLE DomesticState (
    Id int IDENTITY(1,1) PRIMARY KEY,
    User_Id int NOT NULL,
    RID bigint NOT NULL,
    StateId int NOT NULL,
    StateCode nvarchar(20) NULL
)
GO
CREATE TABLE Districts (
    DistrictId int IDENTITY(1,1) PRIMARY KEY,
    DistrictName nvarchar(100) NULL,
    DistrictsCode nvarchar(20) NULL
)
GO
CREATE TABLE DomesticDistrict (
    Id int IDENTITY(1,1) PRIMARY KEY,
    User_Id int NOT NULL,
    SID bigint NOT NULL,
    DistrictId int NOT NULL,
    DistrictsCode nvarchar(20) NULL
)
GO
CREATE TABLE Cities (
    CityId int IDENTITY(1,1) PRIMARY KEY,
    DistrictId int NOT NULL,
    CityName nvarchar(100) NULL
)
GO
CREATE TABLE CustomerMaster (
    CID int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    CrName nvarchar(200) NULL,
    CrArea nvarchar(100) NULL,
    CrState nvarchar(100) NULL,
    CrCity nvarchar(100) NULL,
    RegionStatus int NOT NULL DEFAULT 0,
    district nvarchar(100) NULL,
    CrAddress nvarchar(500) NULL,
    CrType nvarchar(100) NULL,
    CrCountry nvarchar(100) NULL,
    CrWebSite nvarchar(200) NULL,
    CrActivity nvarchar(100) NULL,
    CrEmail nvarchar(100) NULL,
    CrPhone nvarchar(20) NULL,
    Pincode nvarchar(20) NULL,
    segment nvarchar(100) NULL
)
GO
CREATE TABLE PersonMaster (
    Rowid int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    CID int NOT NULL,
    CrPName nvarchar(100) NULL,
    CrPMob nvarchar(20) NULL,
    CrPEmail nvarchar(100) NULL,
    CrPDesignation nvarchar(100) NULL,
    Salutation nvarchar(20) NULL
)
GO
CREATE TABLE ProductMaster (
    PID int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    [Product Group Name] nvarchar(100) NULL,
    Product_Name nvarchar(100) NULL,
    [Model Name] nvarchar(100) NULL,
    PDescription nvarchar(500) NULL,
    ProductPrice decimal(18,2) NULL DEFAULT 0,
    Product_tax decimal(18,2) NULL,
    Product_make nvarchar(100) NULL,
    Product_code nvarchar(50) NULL
)
GO
CREATE TABLE Employee_assign_areas (
    EID int NOT NULL,
    user_id int NOT NULL,
    AreaID nvarchar(500) NULL,
    StateId nvarchar(500) NULL,
    DistrictId nvarchar(500) NULL
)
GO
CREATE TABLE Employee_assign_products (
    EID int NOT NULL,
    user_id int NOT NULL,
    Product_Name nvarchar(100) NOT NULL
)
GO

-- Enquiry page: first load ---------------------------------------------------------------------
-- Leads, enquiries and quotations (one table, told apart by status), the employees each record is
-- sent to (sendflag 1 until the employee has seen it), the customer types of the classification
-- master, and the procedures the page reads when it opens.
CREATE TABLE EnquiryMaster (
    Rowid int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    status nvarchar(20) NOT NULL,
    CID int NOT NULL DEFAULT 0,
    CName nvarchar(200) NULL,
    PName nvarchar(100) NULL,
    PMobile_No nvarchar(20) NULL,
    PEmail_id nvarchar(100) NULL,
    mobile nvarchar(20) NULL,
    email nvarchar(100) NULL,
    sub nvarchar(500) NULL,
    CrState nvarchar(100) NULL,
    district nvarchar(100) NULL,
    CContact nvarchar(200) NULL,
    Quantity int NULL,
    PrName nvarchar(100) NULL,
    PGName nvarchar(100) NULL,
    ModelName nvarchar(100) NULL,
    Product_Desc nvarchar(500) NULL,
    value decimal(18,2) NULL,
    reference nvarchar(200) NULL,
    leads nvarchar(100) NULL,
    EnquiredDate datetime NULL,
    enq_quo_no nvarchar(50) NULL,
    enq_quo_date datetime NULL,
    enq_grade nvarchar(20) NULL,
    EMP_code nvarchar(50) NULL,
    EmpName nvarchar(500) NULL,
    quotation_enquiry_no nvarchar(50) NULL,
    pdf_url nvarchar(500) NULL,
    revise_quo_id nvarchar(50) NULL,
    convert_ref_id nvarchar(50) NULL,
    Remarks nvarchar(1000) NULL,
    e_q_close int NOT NULL DEFAULT 0,
    e_q_delete int NOT NULL DEFAULT 0,
    PID int NULL,
    EID int NULL,
    price decimal(18,2) NULL,
    discount decimal(18,2) NULL,
    next_followup_date nvarchar(20) NULL,
    Quotation_ref nvarchar(500) NULL,
    e_q_close_A int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Add_Multiple_ECode (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Rowid int NOT NULL,
    ECode nvarchar(50) NULL,
    EID int NULL,
    User_id int NOT NULL,
    Status nvarchar(20) NULL,
    sendflag int NOT NULL DEFAULT 0
)
GO
CREATE TABLE TypeMaster (
    TypeId int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    Type nvarchar(100) NULL,
    Activity nvarchar(100) NULL
)
GO
CREATE PROCEDURE sp_bind_dropdown_enquiry_end_status
    @user_id int,
    @status_Value int
AS
BEGIN
    SET NOCOUNT ON
    SELECT status_id, status_desc FROM tb_Enquiry_end_status
    WHERE user_id = @user_id AND Status_value = @status_Value ORDER BY status_desc
END
GO
CREATE PROCEDURE sp_select_product_name_id
    @user_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT MIN(PID) AS PID, Product_Name FROM ProductMaster WHERE user_id = @user_id
    GROUP BY Product_Name ORDER BY Product_Name
END
GO
CREATE PROCEDURE sp_select_product_name_list
    @user_id bigint
AS
    EXEC sp_select_product_name_id @user_id
GO
CREATE PROCEDURE sp_select_area_name_list
    @MainRegion varchar(10)
AS
BEGIN
    SET NOCOUNT ON
    SELECT AreaID, AreaName FROM Region WHERE MainRegion = @MainRegion ORDER BY AreaName
END
GO
-- The records of one status sent to employee @eid and not yet seen (sendflag 1), with the columns
-- of the lead, enquiry and quotation lists.
CREATE PROCEDURE sp_select_leads_details_sendflagwise
    @user_id int,
    @eid int,
    @status varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    SELECT DISTINCT e.Rowid, e.CName, e.CID, e.PName, e.mobile, e.email, e.sub, e.PMobile_No, e.PEmail_id,
           e.CrState, e.district, e.PrName, e.ModelName, e.reference, e.enq_quo_no, e.pdf_url, e.enq_grade,
           e.EMP_code, e.EmpName, CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate,
           CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate11,
           CONVERT(varchar(10), e.enq_quo_date, 103) AS enq_quo_date
    FROM EnquiryMaster e INNER JOIN Add_Multiple_ECode a ON a.Rowid = e.Rowid
    WHERE a.EID = @eid AND a.User_id = @user_id AND a.Status = @status AND a.sendflag = 1
      AND e.status = @status AND e.e_q_delete = 0 AND e.e_q_close = 0
    ORDER BY e.Rowid DESC
END
GO

-- Enquiry page: leads, enquiries, quotations ----------------------------------------------------
-- The follow-ups of a lead/enquiry/quotation, the product lines of an enquiry/quotation, the tour
-- plan entries of follow-up dates, the admin sign-ins, the report fill marks, the temp tables of the
-- Excel import (columns in the sheet's order), and the procedures and date format function the page
-- calls. Text dates arrive day first (dd/mm/yyyy or dd-Mon-yyyy) and are read with style 103.
CREATE TABLE tb_enquiry_quotation_lead_follwup (
    followup_id int IDENTITY(1,1) PRIMARY KEY,
    Enq_quo_lead_id int NOT NULL,
    disccuss_points nvarchar(2000) NULL,
    Cust_person_name nvarchar(100) NULL,
    followup_date datetime NULL,
    followup_eid int NULL
)
GO
CREATE TABLE Enquiry_quotation_mul_item (
    item_id int IDENTITY(1,1) PRIMARY KEY,
    en_quo_id int NOT NULL,
    user_id int NULL,
    cid int NULL,
    pid int NULL,
    qty int NULL,
    price decimal(18,2) NULL,
    total decimal(18,2) NULL,
    discount decimal(18,2) NULL,
    product_desc_mul nvarchar(500) NULL
)
GO
CREATE TABLE TourPlanMaster (
    TP_id int IDENTITY(1,1) PRIMARY KEY,
    user_id int NULL,
    EID int NULL,
    CID int NULL,
    TP_Date nvarchar(20) NULL,
    editdate nvarchar(20) NULL,
    TP_Place nvarchar(100) NULL,
    TP_CName nvarchar(200) NULL,
    TP_CPname nvarchar(100) NULL,
    TP_CPDesig nvarchar(100) NULL,
    TP_Purpose nvarchar(500) NULL,
    objective nvarchar(100) NULL,
    flag int NULL,
    status nvarchar(20) NULL,
    reference nvarchar(100) NULL,
    person_id bigint NULL,
    report_id bigint NULL,
    enq_quot_id bigint NULL,
    followupcount bigint NULL
)
GO
CREATE TABLE AdminSignin (
    Rowid int IDENTITY(1,1) PRIMARY KEY,
    user_id int NOT NULL,
    Username nvarchar(100) NULL,
    Password nvarchar(100) NULL
)
GO
CREATE TABLE FillReport (
    FR_id int IDENTITY(1,1) PRIMARY KEY,
    enq_quot_id int NOT NULL
)
GO
CREATE TABLE temp_leads (
    Cust_name nvarchar(255) NULL, Person_Name nvarchar(255) NULL, District nvarchar(255) NULL, State nvarchar(255) NULL,
    Subject nvarchar(500) NULL, Email_Id nvarchar(255) NULL, [Mobile_ No] nvarchar(255) NULL, lead_id nvarchar(255) NULL,
    EMP_code nvarchar(255) NULL, Remarks nvarchar(1000) NULL, enq_grade nvarchar(255) NULL
)
GO
CREATE TABLE Temp_enquiry (
    En_qu_id nvarchar(255) NULL, Cust_name nvarchar(255) NULL, Product_name nvarchar(255) NULL, PMobile_No nvarchar(255) NULL,
    PEmail_id nvarchar(255) NULL, Remarks nvarchar(1000) NULL, model_name nvarchar(255) NULL, qty nvarchar(255) NULL,
    enq_date nvarchar(255) NULL, enq_ref nvarchar(255) NULL, Person_name nvarchar(255) NULL, value nvarchar(255) NULL,
    state nvarchar(255) NULL, enq_no nvarchar(255) NULL, district nvarchar(255) NULL, enq_grade nvarchar(255) NULL,
    EMP_code nvarchar(255) NULL, follow_up_date nvarchar(255) NULL
)
GO
CREATE TABLE Temp_quotation (
    En_qu_id nvarchar(255) NULL, Cust_name nvarchar(255) NULL, Product_name nvarchar(255) NULL, PMobile_No nvarchar(255) NULL,
    PEmail_id nvarchar(255) NULL, model_name nvarchar(255) NULL, qty nvarchar(255) NULL, Person_name nvarchar(255) NULL,
    quota_ref nvarchar(255) NULL, quota_date nvarchar(255) NULL, value nvarchar(255) NULL, state nvarchar(255) NULL,
    quota_no nvarchar(255) NULL, district nvarchar(255) NULL, Enquiry_no nvarchar(255) NULL, enquiry_date nvarchar(255) NULL,
    enq_grade nvarchar(255) NULL, EMP_code nvarchar(255) NULL, follow_up_date nvarchar(255) NULL
)
GO
CREATE TABLE Temp_enquiry_quotation (
    En_qu_id nvarchar(255) NULL, Cust_name nvarchar(255) NULL, Product_name nvarchar(255) NULL, model_name nvarchar(255) NULL,
    qty nvarchar(255) NULL, enq_date nvarchar(255) NULL, enq_ref nvarchar(255) NULL, Person_name nvarchar(255) NULL,
    quota_ref nvarchar(255) NULL, quota_date nvarchar(255) NULL, value nvarchar(255) NULL, state nvarchar(255) NULL,
    quota_no nvarchar(255) NULL, district nvarchar(255) NULL
)
GO
-- A date as text by a pattern: 'dd Mmm yyyy' (05 Jul 2019, the default), 'dd/mm/yyyy', 'dd-mm-yyyy', 'yyyy/mm/dd'.
CREATE FUNCTION [dbo].[ufsFormat] (@date datetime, @format varchar(50))
RETURNS varchar(50)
AS
BEGIN
    DECLARE @y varchar(4), @m varchar(7), @mon varchar(3)
    IF @format = 'dd/mm/yyyy' RETURN CONVERT(varchar(10), @date, 103)
    IF @format = 'dd-mm-yyyy' RETURN CONVERT(varchar(10), @date, 105)
    IF @format = 'yyyy/mm/dd' RETURN CONVERT(varchar(10), @date, 111)
    SET @y = CONVERT(varchar(4), @date, 111)
    SET @m = CONVERT(varchar(7), @date, 111)
    SET @mon = 'Dec'
    IF @m = @y + '/01' SET @mon = 'Jan'
    IF @m = @y + '/02' SET @mon = 'Feb'
    IF @m = @y + '/03' SET @mon = 'Mar'
    IF @m = @y + '/04' SET @mon = 'Apr'
    IF @m = @y + '/05' SET @mon = 'May'
    IF @m = @y + '/06' SET @mon = 'Jun'
    IF @m = @y + '/07' SET @mon = 'Jul'
    IF @m = @y + '/08' SET @mon = 'Aug'
    IF @m = @y + '/09' SET @mon = 'Sep'
    IF @m = @y + '/10' SET @mon = 'Oct'
    IF @m = @y + '/11' SET @mon = 'Nov'
    RETURN CONVERT(varchar(2), @date, 103) + ' ' + @mon + ' ' + @y
END
GO

-- Leads ------------------------------------------------------------------------------------------
-- A new lead (status 'Lead', no customer id); @result is its Rowid.
CREATE PROCEDURE SpEnquiryMaster_leads
    @CID int = 0, @CName varchar(200), @PName varchar(100) = NULL, @CContact varchar(200) = NULL,
    @CrState varchar(100) = NULL, @user_id varchar(20), @district varchar(100) = NULL, @mobile varchar(20) = NULL,
    @email varchar(100) = NULL, @sub varchar(500) = NULL, @PGName varchar(100) = NULL, @PrName varchar(100) = NULL,
    @ModelName varchar(100) = NULL, @quantity bigint = 0, @EnquiredDate varchar(20) = NULL, @reference varchar(200) = NULL,
    @status varchar(20) = 'Lead', @value decimal(18,2) = 0, @PID int = 0, @EID int = NULL, @enq_quo_no varchar(50) = NULL,
    @EMP_code varchar(50) = NULL, @enq_grade varchar(20) = NULL, @EmpName varchar(500) = NULL, @Remarks varchar(1000) = NULL,
    @result bigint = NULL OUTPUT
AS
BEGIN
    DECLARE @d datetime
    IF ISNULL(@EnquiredDate, '') = '' SET @d = CONVERT(datetime, CONVERT(varchar(10), GETDATE(), 103), 103)
    ELSE SET @d = CONVERT(datetime, @EnquiredDate, 103)
    INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, CContact, CrState, district, mobile, email, sub, PGName, PrName,
        ModelName, Quantity, EnquiredDate, reference, value, PID, EID, enq_quo_no, EMP_code, enq_grade, EmpName, Remarks)
    VALUES (@user_id, @status, ISNULL(@CID, 0), @CName, @PName, @CContact, @CrState, @district, @mobile, @email, @sub, @PGName, @PrName,
        @ModelName, @quantity, @d, @reference, @value, @PID, @EID, @enq_quo_no, @EMP_code, @enq_grade, @EmpName, @Remarks)
    SET @result = SCOPE_IDENTITY()
END
GO
-- Assigns a lead/enquiry/quotation to an employee; sendflag 1 marks it newly sent to that employee.
-- An empty @Status takes the record's own status.
CREATE PROCEDURE Sp_Add_Multiple_Ecode
    @Rowid int, @Status varchar(20) = NULL, @EID int, @ECode varchar(50), @User_id int, @sendflag int = 0
AS
BEGIN
    IF ISNULL(@Status, '') = '' SET @Status = (SELECT status FROM EnquiryMaster WHERE Rowid = @Rowid)
    INSERT INTO Add_Multiple_ECode (Rowid, ECode, EID, User_id, Status, sendflag)
    VALUES (@Rowid, @ECode, @EID, @User_id, @Status, ISNULL(@sendflag, 0))
END
GO
-- The company's leads, for the Excel import's duplicate check.
CREATE PROCEDURE sp_check_Leads_exist
    @user_id int
AS
BEGIN
    SET NOCOUNT ON
    SELECT Rowid, CName, district, CrState, email, mobile, sub FROM EnquiryMaster
    WHERE user_id = @user_id AND status = 'Lead' AND e_q_delete = 0
END
GO
-- The open leads of the company (the lead list columns).
CREATE PROCEDURE sp_select_leads_details
    @user_id int
AS
BEGIN
    SET NOCOUNT ON
    SELECT e.Rowid, e.CName, e.PName, CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate, e.CrState, e.district, e.mobile,
           e.sub, e.email, e.EnquiredDate AS en_date, e.EMP_code, e.EmpName, e.enq_grade, e.Remarks
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Lead' AND e.e_q_delete = 0 AND e.e_q_close = 0
    ORDER BY e.EnquiredDate DESC, e.Rowid DESC
END
GO
-- The open leads dated @date_from..@date_to (dd/mm/yyyy); @CrState '' means every state.
CREATE PROCEDURE sp_select_leads_details_datewise
    @user_id int, @Type int = 1, @date_from varchar(20), @date_to varchar(20), @CrState varchar(100) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @from datetime, @to datetime
    SET @from = CONVERT(datetime, @date_from, 103)
    SET @to = DATEADD(day, 1, CONVERT(datetime, @date_to, 103))
    SELECT e.Rowid, e.CName, e.PName, CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate, e.CrState, e.district, e.mobile,
           e.sub, e.email, e.EnquiredDate AS en_date, e.EMP_code, e.EmpName, e.enq_grade, e.Remarks
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Lead' AND e.e_q_delete = 0 AND e.e_q_close = 0
      AND e.EnquiredDate >= @from AND e.EnquiredDate < @to AND (ISNULL(@CrState, '') = '' OR e.CrState = @CrState)
    ORDER BY e.EnquiredDate DESC, e.Rowid DESC
END
GO
-- Closes a lead/enquiry/quotation (@closeflag; @closeflag_A: closed by a non-admin) and keeps the
-- reason or the "Qtn.-No.:..." / "Enq.-No.:..." text that closed it.
CREATE PROCEDURE sp_update_Enquiry_Quotation_ref
    @user_id bigint, @enq_id varchar(50), @quo_no varchar(500), @closeflag_A bigint = 0, @closeflag bigint = 1
AS
    UPDATE EnquiryMaster SET Quotation_ref = @quo_no, e_q_close = @closeflag, e_q_close_A = @closeflag_A
    WHERE user_id = @user_id AND Rowid = @enq_id
GO

-- Enquiries and quotations -------------------------------------------------------------------------
-- A new enquiry or quotation whose header is its first product line; @result is its Rowid. The
-- record's date (@EnquiredDate) is also its enquiry/quotation date (enq_quo_date), by which the
-- quotation lists go.
CREATE PROCEDURE SpEnquiryMaster_premium
    @CID int = 0, @CName varchar(200), @PName varchar(100) = NULL, @PMobile_No varchar(20) = NULL, @PEmail_id varchar(100) = NULL,
    @CrState varchar(100) = NULL, @district varchar(100) = NULL, @CContact varchar(200) = NULL, @PGName varchar(100) = NULL,
    @PrName varchar(100) = NULL, @ModelName varchar(100) = NULL, @quantity bigint = 0, @quotation_enquiry_no varchar(50) = NULL,
    @EnquiredDate varchar(20) = NULL, @enq_quo_no varchar(50) = NULL, @enquiry_quotation_date varchar(20) = NULL,
    @reference varchar(200) = NULL, @status varchar(20), @value decimal(18,2) = 0, @PID int = NULL, @EID int = NULL,
    @user_id varchar(20), @enq_grade varchar(20) = NULL, @EMP_code varchar(50) = NULL, @Product_Desc varchar(500) = NULL,
    @followup_date varchar(20) = NULL, @discount decimal(18,2) = 0, @price decimal(18,2) = 0, @pdf_url varchar(500) = NULL,
    @EmpName varchar(500) = NULL, @convert_ref_id bigint = 0, @Remarks varchar(1000) = NULL, @result bigint = NULL OUTPUT
AS
BEGIN
    DECLARE @d datetime
    IF ISNULL(@EnquiredDate, '') = '' SET @d = CONVERT(datetime, CONVERT(varchar(10), GETDATE(), 103), 103)
    ELSE SET @d = CONVERT(datetime, @EnquiredDate, 103)
    INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, PMobile_No, PEmail_id, CrState, district, CContact, PGName, PrName,
        ModelName, Quantity, quotation_enquiry_no, EnquiredDate, enq_quo_no, enq_quo_date, reference, value, PID, EID, enq_grade,
        EMP_code, Product_Desc, next_followup_date, discount, price, pdf_url, EmpName, convert_ref_id, Remarks)
    VALUES (@user_id, @status, ISNULL(@CID, 0), @CName, @PName, @PMobile_No, @PEmail_id, @CrState, @district, @CContact, @PGName, @PrName,
        @ModelName, @quantity, @quotation_enquiry_no, @d, @enq_quo_no, @d, @reference, @value, @PID, @EID, @enq_grade,
        @EMP_code, @Product_Desc, @followup_date, @discount, @price, @pdf_url, @EmpName, ISNULL(@convert_ref_id, 0), @Remarks)
    SET @result = SCOPE_IDENTITY()
END
GO
-- The open enquiries of the company (the enquiry list columns).
CREATE PROCEDURE sp_select_enquiry_add_page
    @user_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT e.Rowid, e.CName, e.PName, e.PMobile_No, e.PEmail_id, e.CrState, e.CContact, e.Quantity, e.PrName, e.PGName, e.ModelName,
           [dbo].[ufsFormat](e.EnquiredDate, 'dd Mmm yyyy') AS EnquiredDate11, e.reference, e.value, e.enq_quo_no, e.district, e.leads,
           e.EnquiredDate AS em_date, e.CID, e.enq_grade, e.EmpName, e.Product_Desc, e.EMP_code
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Enquiry' AND e.e_q_delete = 0 AND e.e_q_close = 0
    ORDER BY e.EnquiredDate DESC, e.Rowid DESC
END
GO
-- The open enquiries dated @date_from..@date_to (dd/mm/yyyy); @CrState '' means every state.
CREATE PROCEDURE sp_select_Enquiry
    @user_id varchar(20), @Type int = 1, @date_from varchar(20), @date_to varchar(20), @CrState varchar(100) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @from datetime, @to datetime
    SET @from = CONVERT(datetime, @date_from, 103)
    SET @to = DATEADD(day, 1, CONVERT(datetime, @date_to, 103))
    SELECT e.Rowid, e.CName, e.PName, e.PMobile_No, e.PEmail_id, e.CrState, e.CContact, e.Quantity, e.PrName, e.PGName, e.ModelName,
           [dbo].[ufsFormat](e.EnquiredDate, 'dd Mmm yyyy') AS EnquiredDate11, e.reference, e.value, e.enq_quo_no, e.district, e.leads,
           e.EnquiredDate AS em_date, e.CID, e.enq_grade, e.EmpName, e.Product_Desc, e.EMP_code
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Enquiry' AND e.e_q_delete = 0 AND e.e_q_close = 0
      AND e.EnquiredDate >= @from AND e.EnquiredDate < @to AND (ISNULL(@CrState, '') = '' OR e.CrState = @CrState)
    ORDER BY e.EnquiredDate DESC, e.Rowid DESC
END
GO
-- The open quotations whose quotation date is in @date_from..@date_to (the quotation list columns).
CREATE PROCEDURE sp_select_Quotation
    @user_id varchar(20), @Type int = 1, @date_from varchar(20), @date_to varchar(20), @CrState varchar(100) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @from datetime, @to datetime
    SET @from = CONVERT(datetime, @date_from, 103)
    SET @to = DATEADD(day, 1, CONVERT(datetime, @date_to, 103))
    SELECT e.Rowid, e.CName, e.PName, e.PMobile_No AS PMobile_NO, e.PEmail_id, e.CrState, e.CContact, e.Quantity, e.PrName, e.PGName,
           e.ModelName, CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate, e.reference, e.value, e.enq_quo_no, e.district,
           [dbo].[ufsFormat](e.enq_quo_date, 'dd Mmm yyyy') AS enq_quo_date, e.enq_quo_date AS em_date, e.CID AS cid,
           e.quotation_enquiry_no, [dbo].[ufsFormat](e.EnquiredDate, 'dd Mmm yyyy') AS EnquiredDate11, e.enq_grade, e.EmpName,
           e.Product_Desc, e.EMP_code, e.pdf_url
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Quotation' AND e.e_q_delete = 0 AND e.e_q_close = 0
      AND e.enq_quo_date >= @from AND e.enq_quo_date < @to AND (ISNULL(@CrState, '') = '' OR e.CrState = @CrState)
    ORDER BY e.enq_quo_date DESC, e.Rowid DESC
END
GO
-- Edits an enquiry from its grid row. An empty @CName (no customer chosen) keeps the customer.
CREATE PROCEDURE sp_update_enquiry_details
    @rowid bigint, @CName varchar(200) = '', @PName varchar(100) = NULL, @PrName varchar(100) = NULL, @ModelName varchar(100) = NULL,
    @PMobile_No varchar(20) = NULL, @PEmail_id varchar(100) = NULL, @CrState varchar(100) = NULL, @district varchar(100) = NULL,
    @CID int = 0, @EmpName varchar(500) = NULL, @emp_code varchar(50) = NULL
AS
BEGIN
    UPDATE EnquiryMaster SET PName = @PName, PrName = @PrName, ModelName = @ModelName, PMobile_No = @PMobile_No, PEmail_id = @PEmail_id,
        CrState = @CrState, district = @district, EmpName = @EmpName, EMP_code = @emp_code
    WHERE Rowid = @rowid
    IF ISNULL(@CName, '') <> '' UPDATE EnquiryMaster SET CName = @CName, CID = @CID WHERE Rowid = @rowid
END
GO
-- Edits a quotation from its grid row. An empty @CName (no customer chosen) keeps the customer.
CREATE PROCEDURE sp_update_quotation
    @Rowid bigint, @reference varchar(200) = NULL, @pername varchar(100) = NULL, @CID int = 0, @CName varchar(200) = '',
    @EMP_code varchar(50) = NULL, @EmpName varchar(500) = NULL, @PrName varchar(100) = NULL, @ModelName varchar(100) = NULL,
    @PMobile_No varchar(20) = NULL, @PEmail_id varchar(100) = NULL, @CrState varchar(100) = NULL, @district varchar(100) = NULL
AS
BEGIN
    UPDATE EnquiryMaster SET reference = @reference, PName = @pername, EMP_code = @EMP_code, EmpName = @EmpName, PrName = @PrName,
        ModelName = @ModelName, PMobile_No = @PMobile_No, PEmail_id = @PEmail_id, CrState = @CrState, district = @district
    WHERE Rowid = @Rowid
    IF ISNULL(@CName, '') <> '' UPDATE EnquiryMaster SET CName = @CName, CID = @CID WHERE Rowid = @Rowid
END
GO
-- The product lines of an enquiry/quotation.
CREATE PROCEDURE sp_select_enq_multiple_items
    @en_quo_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT p.Product_Name, p.[Model Name] AS modelname, i.pid, i.product_desc_mul, i.qty, i.price, i.total, i.discount
    FROM Enquiry_quotation_mul_item i LEFT JOIN ProductMaster p ON p.PID = i.pid
    WHERE i.en_quo_id = @en_quo_id ORDER BY i.item_id
END
GO
CREATE PROCEDURE sp_select_enq_quot_multiple_items
    @en_quo_id bigint
AS
    EXEC sp_select_enq_multiple_items @en_quo_id
GO
-- The items of a budgetary offer: the quotation's product lines.
CREATE PROCEDURE sp_select_Budgetary_Offer_items
    @quotation_id bigint
AS
    EXEC sp_select_enq_multiple_items @quotation_id
GO
-- The one product of a record that has no product lines, from its own columns.
CREATE PROCEDURE sp_select_single_item_details
    @user_id bigint, @Rowid bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT PrName AS Product_Name, ModelName AS modelname, PID AS pid, Product_Desc AS product_desc_mul, Quantity AS qty, price,
           value AS total, discount
    FROM EnquiryMaster WHERE user_id = @user_id AND Rowid = @Rowid AND ISNULL(PrName, '') <> ''
END
GO
-- The enquiry to convert into a quotation.
CREATE PROCEDURE sp_select_enq_details_for_convert_quotation
    @user_id bigint, @Rowid bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT Rowid, CName, CID, EMP_code, PID, CrState, district, PName, enq_quo_no, CONVERT(varchar(10), EnquiredDate, 103) AS EnquiredDate,
           reference, enq_grade
    FROM EnquiryMaster WHERE user_id = @user_id AND Rowid = @Rowid
END
GO
-- The open enquiries with this enquiry number (closed by the quotation that names it).
CREATE PROCEDURE sp_check_enquiry_no_in_quotation
    @user_id bigint, @enquiry_no varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    SELECT Rowid FROM EnquiryMaster
    WHERE user_id = @user_id AND status = 'Enquiry' AND enq_quo_no = @enquiry_no AND e_q_close = 0 AND e_q_delete = 0
END
GO

-- Follow-ups and tour plan ------------------------------------------------------------------------
CREATE PROCEDURE sp_insert_enquiry_quotation_lead_follwup
    @disccuss_points nvarchar(2000), @Cust_person_name nvarchar(100) = NULL, @date nvarchar(20) = NULL, @Enq_quo_lead_id bigint,
    @EID int = NULL
AS
BEGIN
    DECLARE @d datetime
    IF ISNULL(@date, '') = '' SET @d = GETDATE() ELSE SET @d = CONVERT(datetime, @date, 103)
    INSERT INTO tb_enquiry_quotation_lead_follwup (Enq_quo_lead_id, disccuss_points, Cust_person_name, followup_date, followup_eid)
    VALUES (@Enq_quo_lead_id, @disccuss_points, @Cust_person_name, @d, @EID)
END
GO
-- The follow-up history of a lead/enquiry/quotation, newest first.
CREATE PROCEDURE sp_select_enquiry_quotation_followup_updates
    @enq_quot_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT f.followup_id, f.Enq_quo_lead_id, f.disccuss_points, f.Cust_person_name,
           CONVERT(varchar(10), f.followup_date, 103) AS followup_date, em.EName
    FROM tb_enquiry_quotation_lead_follwup f LEFT JOIN EmployeeMaster em ON em.EID = f.followup_eid
    WHERE f.Enq_quo_lead_id = @enq_quot_id
    ORDER BY f.followup_id DESC
END
GO
-- A visit in the tour plan for a follow-up date (dates kept as the caller gives them).
CREATE PROCEDURE SpTourPlanMaster
    @TP_Date varchar(20), @TP_Place varchar(100) = NULL, @TP_CName varchar(200) = NULL, @TP_CPname varchar(100) = NULL,
    @TP_CPDesig varchar(100) = NULL, @TP_Purpose varchar(500) = NULL, @objective varchar(100) = NULL, @flag int = NULL,
    @EID int = NULL, @CID int = NULL, @editdate varchar(20) = NULL, @status varchar(20) = NULL, @reference varchar(100) = NULL,
    @person_id bigint = NULL, @report_id bigint = 0, @enq_quot_id bigint = NULL, @followupcount bigint = NULL, @user_id int
AS
    INSERT INTO TourPlanMaster (user_id, EID, CID, TP_Date, editdate, TP_Place, TP_CName, TP_CPname, TP_CPDesig, TP_Purpose, objective,
        flag, status, reference, person_id, report_id, enq_quot_id, followupcount)
    VALUES (@user_id, @EID, @CID, @TP_Date, @editdate, @TP_Place, @TP_CName, @TP_CPname, @TP_CPDesig, @TP_Purpose, @objective,
        @flag, @status, @reference, @person_id, @report_id, @enq_quot_id, @followupcount)
GO

-- Products ----------------------------------------------------------------------------------------
-- The price of a product model (by PID).
CREATE PROCEDURE sp_select_product_name
    @PID bigint, @model_name varchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT PID, ProductPrice, PDescription FROM ProductMaster WHERE PID = @PID
END
GO
-- The models of a product name; values are PIDs.
CREATE PROCEDURE sp_select_product_model_name_pid
    @user_id bigint, @product_name varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    SELECT PID, [Model Name] FROM ProductMaster WHERE user_id = @user_id AND Product_Name = @product_name ORDER BY [Model Name]
END
GO
-- The models of the product that @pid names, of that product's company (a caller passes a fixed
-- @user_id, so it is not used to filter).
CREATE PROCEDURE sp_select_product_model_name_list
    @user_id bigint = NULL, @pid bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT p.PID, p.[Model Name] AS model_name
    FROM ProductMaster p INNER JOIN ProductMaster x ON x.Product_Name = p.Product_Name AND x.user_id = p.user_id
    WHERE x.PID = @pid ORDER BY p.[Model Name]
END
GO
-- The product rows of this product name and model, if any.
CREATE PROCEDURE sp_check_product_exsit
    @user_id bigint, @product_name varchar(100), @product_model varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    SELECT PID FROM ProductMaster WHERE user_id = @user_id AND Product_Name = @product_name AND [Model Name] = @product_model
END
GO
-- A new product model with its group, description, price, tax, make and code; @result is its PID.
CREATE PROCEDURE SpProductMaster_premium
    @PName varchar(100), @PGroupName varchar(100) = NULL, @Pdescri varchar(500) = NULL, @PMName varchar(100),
    @PPrice decimal(18,2) = 0, @user_id int, @Product_tax decimal(18,2) = 0, @Product_make varchar(100) = NULL,
    @Product_code varchar(50) = NULL, @result bigint = NULL OUTPUT
AS
BEGIN
    INSERT INTO ProductMaster (user_id, [Product Group Name], Product_Name, [Model Name], PDescription, ProductPrice, Product_tax,
        Product_make, Product_code)
    VALUES (@user_id, @PGroupName, @PName, @PMName, @Pdescri, @PPrice, @Product_tax, @Product_make, @Product_code)
    SET @result = SCOPE_IDENTITY()
END
GO
CREATE PROCEDURE SpInsert_new_product_model
    @PName varchar(100), @PGroupName varchar(100) = NULL, @Pdescri varchar(500) = NULL, @PMName varchar(100),
    @PPrice decimal(18,2) = 0, @user_id int, @result bigint = NULL OUTPUT
AS
BEGIN
    INSERT INTO ProductMaster (user_id, [Product Group Name], Product_Name, [Model Name], PDescription, ProductPrice)
    VALUES (@user_id, @PGroupName, @PName, @PMName, @Pdescri, @PPrice)
    SET @result = SCOPE_IDENTITY()
END
GO
CREATE PROCEDURE sp_update_product_description
    @user_id bigint, @PID bigint, @Product_desc varchar(500)
AS
    UPDATE ProductMaster SET PDescription = @Product_desc WHERE user_id = @user_id AND PID = @PID
GO

-- Customers, persons, employees -------------------------------------------------------------------
-- The customers as "name-city", for the customer lists of the edit rows.
CREATE PROCEDURE sp_select_cust_namecity_cid
    @user_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT CID, CrName + '-' + ISNULL(CrCity, '') AS CrName FROM CustomerMaster WHERE user_id = @user_id ORDER BY CrName
END
GO
CREATE PROCEDURE [sp_select_customer_city,state_area]
    @user_id bigint, @CID bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT CrArea, CrState, CrCity FROM CustomerMaster WHERE user_id = @user_id AND CID = @CID
END
GO
-- The persons of a customer with the customer's city, state and area.
CREATE PROCEDURE select_person_Enquiry_quotation
    @CID bigint, @user_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT p.Rowid, p.CrPName, c.CrCity, c.CrState, c.CrArea
    FROM PersonMaster p LEFT JOIN CustomerMaster c ON c.CID = p.CID
    WHERE p.CID = @CID AND p.user_id = @user_id ORDER BY p.CrPName
END
GO
CREATE PROCEDURE sp_select_emplyee_name_list
    @user_id bigint
AS
BEGIN
    SET NOCOUNT ON
    SELECT EID, EName, ECode FROM EmployeeMaster WHERE user_id = @user_id ORDER BY EName
END
GO
-- A new customer from the new-lead form; @result is its CID.
CREATE PROCEDURE SpCustomerMaster_premium
    @CrName varchar(200), @CrCity varchar(100) = NULL, @CrArea varchar(100) = NULL, @CrAddress varchar(500) = NULL,
    @CrType varchar(100) = NULL, @CrCountry varchar(100) = NULL, @CrWebSite varchar(200) = NULL, @CrState varchar(100) = NULL,
    @CrActivity varchar(100) = NULL, @email varchar(100) = NULL, @Crsubarea varchar(100) = NULL, @Crsubsubarea varchar(100) = NULL,
    @Pincode varchar(20) = NULL, @Phone varchar(20) = NULL, @district varchar(100) = NULL, @user_id int, @RegionStatus varchar(10) = '0',
    @Salutation varchar(20) = NULL, @chkkey varchar(10) = NULL, @segment varchar(100) = NULL, @result bigint = NULL OUTPUT
AS
BEGIN
    INSERT INTO CustomerMaster (user_id, CrName, CrArea, CrState, CrCity, RegionStatus, district, CrAddress, CrType, CrCountry, CrWebSite,
        CrActivity, CrEmail, CrPhone, Pincode, segment)
    VALUES (@user_id, @CrName, @CrArea, @CrState, @CrCity, ISNULL(@RegionStatus, '0'), @district, @CrAddress, @CrType, @CrCountry, @CrWebSite,
        @CrActivity, @email, @Phone, @Pincode, @segment)
    SET @result = SCOPE_IDENTITY()
END
GO
CREATE PROCEDURE SpPersonMaster_premium
    @CID bigint, @CrPName varchar(100), @CrPDesignation varchar(100) = NULL, @CrPDept varchar(100) = NULL, @CrPEmail varchar(100) = NULL,
    @CrPEmail1 varchar(100) = NULL, @CrPMob varchar(20) = NULL, @CrPMob1 varchar(20) = NULL, @user_id int, @Salutation varchar(20) = NULL
AS
    INSERT INTO PersonMaster (user_id, CID, CrPName, CrPMob, CrPEmail, CrPDesignation, Salutation)
    VALUES (@user_id, @CID, @CrPName, @CrPMob, @CrPEmail, @CrPDesignation, @Salutation)
GO

-- Dashboard summaries: the records of the period @date_from..@date_to (dd/mm/yyyy; '' = any) of one
-- city, state, customer or employee ('' / 0 = any). "Generated"/"sent" lists every record of the
-- period that is not deleted; "pending for follow-up" only the open ones.
-- A lead keeps no customer id (CID 0), so leads match the customer by name.
CREATE PROCEDURE sp_select_leads_summary_wise_data
    @user_id int, @date_from varchar(20) = '', @date_to varchar(20) = '', @City varchar(100) = '', @emp_id bigint = 0,
    @state varchar(100) = '', @cust_id bigint = 0, @open_only bit = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @from datetime, @to datetime
    IF ISNULL(@date_from, '') = '' SET @from = CONVERT(datetime, '01/01/1900', 103) ELSE SET @from = CONVERT(datetime, @date_from, 103)
    IF ISNULL(@date_to, '') = '' SET @to = CONVERT(datetime, '01/01/3000', 103) ELSE SET @to = DATEADD(day, 1, CONVERT(datetime, @date_to, 103))
    SELECT e.Rowid, e.CName, e.PName, CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate, e.CrState, e.district, e.mobile,
           e.sub, e.email, e.EnquiredDate AS en_date, e.EMP_code, e.EmpName, e.enq_grade, e.Remarks
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Lead' AND e.e_q_delete = 0 AND (@open_only = 0 OR e.e_q_close = 0)
      AND e.EnquiredDate >= @from AND e.EnquiredDate < @to
      AND (ISNULL(@City, '') = '' OR e.district = @City) AND (ISNULL(@state, '') = '' OR e.CrState = @state)
      AND (ISNULL(@cust_id, 0) = 0 OR e.CName = (SELECT c.CrName FROM CustomerMaster c WHERE c.CID = @cust_id))
      AND (ISNULL(@emp_id, 0) = 0 OR e.Rowid IN (SELECT a.Rowid FROM Add_Multiple_ECode a WHERE a.EID = @emp_id))
    ORDER BY e.EnquiredDate DESC, e.Rowid DESC
END
GO
CREATE PROCEDURE sp_select_leads_pending_for_followup
    @user_id int, @date_from varchar(20) = '', @date_to varchar(20) = '', @City varchar(100) = '', @emp_id bigint = 0,
    @state varchar(100) = '', @cust_id bigint = 0
AS
    EXEC sp_select_leads_summary_wise_data @user_id = @user_id, @date_from = @date_from, @date_to = @date_to, @City = @City, @emp_id = @emp_id,
        @state = @state, @cust_id = @cust_id, @open_only = 1
GO
CREATE PROCEDURE sp_select_enquiry_Generated_summary_wise_data
    @user_id int, @date_from varchar(20) = '', @date_to varchar(20) = '', @City varchar(100) = '', @emp_id bigint = 0,
    @state varchar(100) = '', @cust_id bigint = 0, @open_only bit = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @from datetime, @to datetime
    IF ISNULL(@date_from, '') = '' SET @from = CONVERT(datetime, '01/01/1900', 103) ELSE SET @from = CONVERT(datetime, @date_from, 103)
    IF ISNULL(@date_to, '') = '' SET @to = CONVERT(datetime, '01/01/3000', 103) ELSE SET @to = DATEADD(day, 1, CONVERT(datetime, @date_to, 103))
    SELECT e.Rowid, e.CName, e.PName, e.PMobile_No, e.PEmail_id, e.CrState, e.CContact, e.Quantity, e.PrName, e.PGName, e.ModelName,
           [dbo].[ufsFormat](e.EnquiredDate, 'dd Mmm yyyy') AS EnquiredDate11, e.reference, e.value, e.enq_quo_no, e.district, e.leads,
           e.EnquiredDate AS em_date, e.CID, e.enq_grade, e.EmpName, e.Product_Desc, e.EMP_code
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Enquiry' AND e.e_q_delete = 0 AND (@open_only = 0 OR e.e_q_close = 0)
      AND e.EnquiredDate >= @from AND e.EnquiredDate < @to
      AND (ISNULL(@City, '') = '' OR e.district = @City) AND (ISNULL(@state, '') = '' OR e.CrState = @state)
      AND (ISNULL(@cust_id, 0) = 0 OR e.CID = @cust_id)
      AND (ISNULL(@emp_id, 0) = 0 OR e.Rowid IN (SELECT a.Rowid FROM Add_Multiple_ECode a WHERE a.EID = @emp_id))
    ORDER BY e.EnquiredDate DESC, e.Rowid DESC
END
GO
CREATE PROCEDURE sp_select_enquiry_pending_for_followup
    @user_id int, @date_from varchar(20) = '', @date_to varchar(20) = '', @City varchar(100) = '', @emp_id bigint = 0,
    @state varchar(100) = '', @cust_id bigint = 0
AS
    EXEC sp_select_enquiry_Generated_summary_wise_data @user_id = @user_id, @date_from = @date_from, @date_to = @date_to, @City = @City, @emp_id = @emp_id,
        @state = @state, @cust_id = @cust_id, @open_only = 1
GO
CREATE PROCEDURE sp_select_quotation_sent_summary_wise_data
    @user_id int, @date_from varchar(20) = '', @date_to varchar(20) = '', @City varchar(100) = '', @emp_id bigint = 0,
    @state varchar(100) = '', @cust_id bigint = 0, @open_only bit = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @from datetime, @to datetime
    IF ISNULL(@date_from, '') = '' SET @from = CONVERT(datetime, '01/01/1900', 103) ELSE SET @from = CONVERT(datetime, @date_from, 103)
    IF ISNULL(@date_to, '') = '' SET @to = CONVERT(datetime, '01/01/3000', 103) ELSE SET @to = DATEADD(day, 1, CONVERT(datetime, @date_to, 103))
    SELECT e.Rowid, e.CName, e.PName, e.PMobile_No AS PMobile_NO, e.PEmail_id, e.CrState, e.CContact, e.Quantity, e.PrName, e.PGName,
           e.ModelName, CONVERT(varchar(10), e.EnquiredDate, 103) AS EnquiredDate, e.reference, e.value, e.enq_quo_no, e.district,
           [dbo].[ufsFormat](e.enq_quo_date, 'dd Mmm yyyy') AS enq_quo_date, e.enq_quo_date AS em_date, e.CID AS cid,
           e.quotation_enquiry_no, [dbo].[ufsFormat](e.EnquiredDate, 'dd Mmm yyyy') AS EnquiredDate11, e.enq_grade, e.EmpName,
           e.Product_Desc, e.EMP_code, e.pdf_url
    FROM EnquiryMaster e
    WHERE e.user_id = @user_id AND e.status = 'Quotation' AND e.e_q_delete = 0 AND (@open_only = 0 OR e.e_q_close = 0)
      AND e.enq_quo_date >= @from AND e.enq_quo_date < @to
      AND (ISNULL(@City, '') = '' OR e.district = @City) AND (ISNULL(@state, '') = '' OR e.CrState = @state)
      AND (ISNULL(@cust_id, 0) = 0 OR e.CID = @cust_id)
      AND (ISNULL(@emp_id, 0) = 0 OR e.Rowid IN (SELECT a.Rowid FROM Add_Multiple_ECode a WHERE a.EID = @emp_id))
    ORDER BY e.enq_quo_date DESC, e.Rowid DESC
END
GO
CREATE PROCEDURE sp_select_quotation_pending_for_followup
    @user_id int, @date_from varchar(20) = '', @date_to varchar(20) = '', @City varchar(100) = '', @emp_id bigint = 0,
    @state varchar(100) = '', @cust_id bigint = 0
AS
    EXEC sp_select_quotation_sent_summary_wise_data @user_id = @user_id, @date_from = @date_from, @date_to = @date_to, @City = @City, @emp_id = @emp_id,
        @state = @state, @cust_id = @cust_id, @open_only = 1
GO
