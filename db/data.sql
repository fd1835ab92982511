-- The plainest starting data: one company (user_id 1), its employees, a client with a project.
INSERT INTO EmployeeMaster (user_id, EName, ECode, EUname, EPwd, ESentTo, Type, EEmail, EMobile)
VALUES (1, 'Admin User', 'E001', 'admin', 'admin', '', 'A', 'admin@example.com', '9000000001')
INSERT INTO EmployeeMaster (user_id, EName, ECode, EUname, EPwd, ESentTo, Type, EEmail, EMobile)
VALUES (1, 'Ravi Kumar', 'E002', 'ravi', 'ravi', 'E001', 'E', 'ravi@example.com', '9000000002')
INSERT INTO EmployeeMaster (user_id, EName, ECode, EUname, EPwd, ESentTo, Type, EEmail, EMobile)
VALUES (1, 'Sita Rao', 'E003', 'sita', 'sita', 'E001', 'E', 'sita@example.com', '9000000003')
GO
-- The clients are the domestic customers of CustomerMaster under the same CIDs and names (the enquiry
-- page lists ClientMaster and looks persons, area and city up by that CID).
INSERT INTO ClientMaster (user_id, CName) VALUES (1, 'Sunrise Industries')
INSERT INTO ClientMaster (user_id, CName) VALUES (1, 'Deccan Engineering')
INSERT INTO ClientMaster (user_id, CName) VALUES (1, 'Western Builders')
INSERT INTO Project_master (user_id, PName, project_status, projectmanager_id, c_id) VALUES (1, 'Water Plant', 1, 2, 3)
INSERT INTO ProjectMain_stages (user_id, prid, Mainstage_name, per_days_percentages, mainstage_progress_percentages) VALUES (1, 1, 'Design', 40, 30)
INSERT INTO ProjectMain_stages (user_id, prid, Mainstage_name, per_days_percentages, mainstage_progress_percentages) VALUES (1, 1, 'Construction', 60, 15)
INSERT INTO mainstage_per_cost (mainstage_id, prid, mainstage_percentage, mainstage_cost) VALUES (1, 1, 40, 400000)
INSERT INTO mainstage_per_cost (mainstage_id, prid, mainstage_percentage, mainstage_cost) VALUES (2, 1, 60, 600000)
INSERT INTO Project_Sub_stages (user_id, Prid, Mainstage_ID, sub_stage_desc, start_date, PDC_date, total_days, emp_id, approve_status)
VALUES (1, 1, 1, 'Drawings', '2019-07-01', '2019-07-10', 9, 1, 0)
INSERT INTO Project_Sub_stages (user_id, Prid, Mainstage_ID, sub_stage_desc, start_date, PDC_date, total_days, emp_id, approve_status)
VALUES (1, 1, 1, 'Approval of drawings', '2019-07-11', '2019-07-15', 4, 1, 1)
INSERT INTO Project_Sub_stages (user_id, Prid, Mainstage_ID, sub_stage_desc, start_date, PDC_date, total_days, emp_id, approve_status)
VALUES (1, 1, 2, 'Foundation', '2019-07-16', '2019-07-31', 15, 2, 0)
GO
INSERT INTO Work_progress (user_id, Empid, substage_id, progress_percentages, add_date, daily_expenses_cost, daily_expenses_description,
    daily_travel_cost, daily_travel_description, daily_mtrl_cost, daily_mtrl_description, TotalExpenses)
VALUES (1, 2, 1, 20, '2019-07-02', 150, 'Lunch', 300, 'Bus to site', 0, '', 450)
INSERT INTO Work_progress (user_id, Empid, substage_id, progress_percentages, add_date, daily_expenses_cost, daily_expenses_description,
    daily_travel_cost, daily_travel_description, daily_mtrl_cost, daily_mtrl_description, TotalExpenses)
VALUES (1, 2, 1, 30, '2019-07-05', 200, 'Lunch', 250, 'Taxi', 1000, 'Paper rolls', 1450)
INSERT INTO Work_progress (user_id, Empid, substage_id, progress_percentages, add_date, daily_expenses_cost, daily_expenses_description,
    daily_travel_cost, daily_travel_description, daily_mtrl_cost, daily_mtrl_description, TotalExpenses)
VALUES (1, 1, 2, 25, '2019-07-12', 0, '', 0, '', 0, '', 0)
INSERT INTO Work_progress (user_id, Empid, substage_id, progress_percentages, add_date, daily_expenses_cost, daily_expenses_description,
    daily_travel_cost, daily_travel_description, daily_mtrl_cost, daily_mtrl_description, TotalExpenses)
VALUES (1, 1, 2, 35, '2019-07-14', 0, '', 0, '', 0, '', 0)
INSERT INTO uploaddocuments (user_id, UploadedEID, DocumentName, FilePath) VALUES (1, 2, 'Site photo', '~/App_Data/site-photo.jpg')
GO
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Prepare the monthly report', '2019-07-01', '2019-07-05', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Visit the Water Plant site', '2019-07-08', '2019-07-08', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Check the drawings', '2019-07-09', '2019-07-10', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Order the cement', '2019-07-11', '2019-07-11', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Meet the client', '2019-07-12', '2019-07-12', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Send the invoice', '2019-07-15', '2019-07-15', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Own note', '2019-07-09', '2019-07-09', 0)
INSERT INTO task_employee_info (emp_id, user_id, admin_added_task) VALUES (1, 1, 1)
GO
INSERT INTO tb_Enquiry_end_status (user_id, Status_Name, Status_value, status_desc) VALUES (1, 'Enquiry/Quotation', 1, 'Order lost to a competitor')
INSERT INTO tb_Enquiry_end_status (user_id, Status_Name, Status_value, status_desc) VALUES (1, 'Leads', 2, 'Customer not interested')
GO
-- Enquiry page: lists (states, areas, districts, cities, customers with persons, products, assignments)
INSERT INTO States (StateName) VALUES ('Maharashtra')
INSERT INTO States (StateName) VALUES ('Karnataka')
INSERT INTO States (StateName) VALUES ('Gujarat')
INSERT INTO Region (AreaName, MainRegion) VALUES ('West', 'I')
INSERT INTO Region (AreaName, MainRegion) VALUES ('South', 'I')
INSERT INTO DomesticState (User_Id, RID, StateId, StateCode) VALUES (1, 1, 1, 'MH')
INSERT INTO DomesticState (User_Id, RID, StateId, StateCode) VALUES (1, 2, 2, 'KA')
INSERT INTO DomesticState (User_Id, RID, StateId, StateCode) VALUES (1, 1, 3, 'GJ')
INSERT INTO Districts (DistrictName, DistrictsCode) VALUES ('Pune', 'PN')
INSERT INTO Districts (DistrictName, DistrictsCode) VALUES ('Mumbai', 'MB')
INSERT INTO Districts (DistrictName, DistrictsCode) VALUES ('Bengaluru Urban', 'BU')
INSERT INTO Districts (DistrictName, DistrictsCode) VALUES ('Ahmedabad', 'AH')
INSERT INTO DomesticDistrict (User_Id, SID, DistrictId, DistrictsCode) VALUES (1, 1, 1, 'PN')
INSERT INTO DomesticDistrict (User_Id, SID, DistrictId, DistrictsCode) VALUES (1, 1, 2, 'MB')
INSERT INTO DomesticDistrict (User_Id, SID, DistrictId, DistrictsCode) VALUES (1, 2, 3, 'BU')
INSERT INTO DomesticDistrict (User_Id, SID, DistrictId, DistrictsCode) VALUES (1, 3, 4, 'AH')
INSERT INTO Cities (DistrictId, CityName) VALUES (1, 'Pune')
INSERT INTO Cities (DistrictId, CityName) VALUES (1, 'Pimpri-Chinchwad')
INSERT INTO Cities (DistrictId, CityName) VALUES (2, 'Mumbai')
INSERT INTO Cities (DistrictId, CityName) VALUES (3, 'Bengaluru')
INSERT INTO Cities (DistrictId, CityName) VALUES (4, 'Ahmedabad')
GO
INSERT INTO CustomerMaster (user_id, CrName, CrArea, CrState, CrCity, RegionStatus) VALUES (1, 'Sunrise Industries', 'West', 'Maharashtra', 'Pune', 0)
INSERT INTO CustomerMaster (user_id, CrName, CrArea, CrState, CrCity, RegionStatus) VALUES (1, 'Deccan Engineering', 'South', 'Karnataka', 'Bengaluru', 0)
INSERT INTO CustomerMaster (user_id, CrName, CrArea, CrState, CrCity, RegionStatus) VALUES (1, 'Western Builders', 'West', 'Maharashtra', 'Mumbai', 0)
INSERT INTO CustomerMaster (user_id, CrName, CrArea, CrState, CrCity, RegionStatus) VALUES (1, 'Gulf Traders LLC', '', '', 'Dubai', 1)
INSERT INTO PersonMaster (user_id, CID, CrPName, CrPMob, CrPEmail) VALUES (1, 1, 'Anil Mehta', '9800000001', 'anil@sunrise.example')
INSERT INTO PersonMaster (user_id, CID, CrPName, CrPMob, CrPEmail) VALUES (1, 2, 'Kavya Rao', '9800000002', 'kavya@deccan.example')
INSERT INTO PersonMaster (user_id, CID, CrPName, CrPMob, CrPEmail) VALUES (1, 3, 'Nitin Shah', '9800000004', 'nitin@western.example')
INSERT INTO PersonMaster (user_id, CID, CrPName, CrPMob, CrPEmail) VALUES (1, 4, 'Omar Haddad', '971500000003', 'omar@gulf.example')
INSERT INTO ProductMaster (user_id, [Product Group Name], Product_Name, [Model Name]) VALUES (1, 'Pumps', 'Centrifugal Pump', 'CP-100')
INSERT INTO ProductMaster (user_id, [Product Group Name], Product_Name, [Model Name]) VALUES (1, 'Pumps', 'Centrifugal Pump', 'CP-200')
INSERT INTO ProductMaster (user_id, [Product Group Name], Product_Name, [Model Name]) VALUES (1, 'Valves', 'Gate Valve', 'GV-50')
INSERT INTO Employee_assign_areas (EID, user_id, AreaID, StateId, DistrictId) VALUES (1, 1, '1,2', '1,2,3', '1,2,3,4')
INSERT INTO Employee_assign_areas (EID, user_id, AreaID, StateId, DistrictId) VALUES (2, 1, '1', '1,3', '1,2,4')
INSERT INTO Employee_assign_areas (EID, user_id, AreaID, StateId, DistrictId) VALUES (3, 1, '2', '2', '3')
INSERT INTO Employee_assign_products (EID, user_id, Product_Name) VALUES (2, 1, 'Centrifugal Pump')
INSERT INTO Employee_assign_products (EID, user_id, Product_Name) VALUES (3, 1, 'Gate Valve')
GO
-- Enquiry page: first load: a customer type, and one lead, enquiry and quotation sent to employee E001
INSERT INTO TypeMaster (user_id, Type, Activity) VALUES (1, 'Industrial', 'Manufacturing')
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, mobile, email, sub, CrState, district, EnquiredDate, enq_grade, EMP_code, EmpName)
VALUES (1, 'Lead', 0, 'Sunrise Industries', 'Anil Mehta', '9800000001', 'anil@sunrise.example', 'Pumps for the new plant', 'Maharashtra', 'Pune', '2019-07-02', 'Hot', 'E001', 'Admin User')
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, PMobile_No, PEmail_id, CrState, district, Quantity, PrName, PGName, ModelName, value, reference, EnquiredDate, enq_quo_no, enq_grade, EMP_code, EmpName)
VALUES (1, 'Enquiry', 2, 'Deccan Engineering', 'Kavya Rao', '9800000002', 'kavya@deccan.example', 'Karnataka', 'Bengaluru Urban', 2, 'Gate Valve', 'Valves', 'GV-50', 30000, 'Phone call', '2019-07-03', 'ENQ-1', 'Warm', 'E001', 'Admin User')
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, PMobile_No, PEmail_id, CrState, district, Quantity, PrName, PGName, ModelName, value, reference, EnquiredDate, enq_quo_no, enq_quo_date, enq_grade, EMP_code, EmpName)
VALUES (1, 'Quotation', 1, 'Sunrise Industries', 'Anil Mehta', '9800000001', 'anil@sunrise.example', 'Maharashtra', 'Pune', 1, 'Centrifugal Pump', 'Pumps', 'CP-100', 85000, 'Visit', '2019-07-04', 'QTN-1', '2019-07-05', 'Hot', 'E001', 'Admin User')
INSERT INTO Add_Multiple_ECode (Rowid, ECode, EID, User_id, Status, sendflag) VALUES (1, 'E001', 1, 1, 'Lead', 1)
INSERT INTO Add_Multiple_ECode (Rowid, ECode, EID, User_id, Status, sendflag) VALUES (2, 'E001', 1, 1, 'Enquiry', 1)
INSERT INTO Add_Multiple_ECode (Rowid, ECode, EID, User_id, Status, sendflag) VALUES (3, 'E001', 1, 1, 'Quotation', 1)
GO
-- Enquiry page: leads, enquiries, quotations: the admin sign-in, product prices, the lines of the enquiry
-- and the quotation, and a follow-up of the lead, the enquiry and the quotation
INSERT INTO AdminSignin (user_id, Username, Password) VALUES (1, 'admin', 'admin')
UPDATE ProductMaster SET ProductPrice = 85000 WHERE Product_Name = 'Centrifugal Pump' AND [Model Name] = 'CP-100'
UPDATE ProductMaster SET ProductPrice = 120000 WHERE Product_Name = 'Centrifugal Pump' AND [Model Name] = 'CP-200'
UPDATE ProductMaster SET ProductPrice = 15000 WHERE Product_Name = 'Gate Valve' AND [Model Name] = 'GV-50'
UPDATE EnquiryMaster SET PID = (SELECT PID FROM ProductMaster WHERE [Model Name] = 'GV-50'), price = 15000, discount = 0 WHERE enq_quo_no = 'ENQ-1'
UPDATE EnquiryMaster SET PID = (SELECT PID FROM ProductMaster WHERE [Model Name] = 'CP-100'), price = 85000, discount = 0 WHERE enq_quo_no = 'QTN-1'
INSERT INTO Enquiry_quotation_mul_item (en_quo_id, user_id, cid, pid, qty, price, total, discount, product_desc_mul)
SELECT Rowid, user_id, CID, PID, 2, 15000, 30000, 0, 'Flanged, cast iron' FROM EnquiryMaster WHERE enq_quo_no = 'ENQ-1'
INSERT INTO Enquiry_quotation_mul_item (en_quo_id, user_id, cid, pid, qty, price, total, discount, product_desc_mul)
SELECT Rowid, user_id, CID, PID, 1, 85000, 85000, 0, 'With motor' FROM EnquiryMaster WHERE enq_quo_no = 'QTN-1'
INSERT INTO tb_enquiry_quotation_lead_follwup (Enq_quo_lead_id, disccuss_points, Cust_person_name, followup_date, followup_eid)
SELECT Rowid, 'Called; a visit is planned', PName, '2019-07-03', 1 FROM EnquiryMaster WHERE status = 'Lead' AND CName = 'Sunrise Industries'
INSERT INTO tb_enquiry_quotation_lead_follwup (Enq_quo_lead_id, disccuss_points, Cust_person_name, followup_date, followup_eid)
SELECT Rowid, 'Sent the catalogue', PName, '2019-07-04', 1 FROM EnquiryMaster WHERE enq_quo_no = 'ENQ-1'
INSERT INTO tb_enquiry_quotation_lead_follwup (Enq_quo_lead_id, disccuss_points, Cust_person_name, followup_date, followup_eid)
SELECT Rowid, 'Discussed the price', PName, '2019-07-06', 1 FROM EnquiryMaster WHERE enq_quo_no = 'QTN-1'
GO
-- Enquiry page: enquiries and quotations: an enquiry and a quotation of a customer not yet in the customer
-- master (CID 0), a quotation with its PDF and its revision, and an enquiry of a second company (user_id 6,
-- whose lists offer the proforma invoice)
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, PMobile_No, CrState, district, Quantity, PrName, PGName, ModelName, value, EnquiredDate, enq_quo_no, enq_quo_date, enq_grade, EMP_code, EmpName)
VALUES (1, 'Enquiry', 0, 'City Hospital', 'Meera Joshi', '9800000005', 'Gujarat', 'Ahmedabad', 1, 'Gate Valve', 'Valves', 'GV-50', 15000, '2018-03-12', 'ENQ-H1', '2018-03-12', 'Cold', 'E002', 'Ravi Kumar')
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, PMobile_No, CrState, district, Quantity, PrName, PGName, ModelName, value, EnquiredDate, enq_quo_no, enq_quo_date, enq_grade, EMP_code, EmpName)
VALUES (1, 'Quotation', 0, 'City Hospital', 'Meera Joshi', '9800000005', 'Gujarat', 'Ahmedabad', 1, 'Gate Valve', 'Valves', 'GV-50', 15000, '2018-03-14', 'QTN-H1', '2018-03-14', 'Cold', 'E002', 'Ravi Kumar')
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, CrState, district, Quantity, PrName, PGName, ModelName, value, EnquiredDate, enq_quo_no, enq_quo_date, EMP_code, EmpName, pdf_url)
VALUES (1, 'Quotation', 1, 'Sunrise Industries', 'Anil Mehta', 'Maharashtra', 'Pune', 1, 'Centrifugal Pump', 'Pumps', 'CP-200', 120000, '2006-06-05', 'QTN-R1', '2006-06-05', 'E001', 'Admin User', 'pdf/QTN-R1.pdf')
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, CrState, district, Quantity, PrName, PGName, ModelName, value, EnquiredDate, enq_quo_no, enq_quo_date, EMP_code, EmpName, pdf_url, revise_quo_id)
SELECT 1, 'Quotation', 1, 'Sunrise Industries', 'Anil Mehta', 'Maharashtra', 'Pune', 1, 'Centrifugal Pump', 'Pumps', 'CP-200', 110000, '2006-06-20', 'QTN-R1-1', '2006-06-20', 'E001', 'Admin User', 'pdf/QTN-R1-1.pdf', Rowid
FROM EnquiryMaster WHERE enq_quo_no = 'QTN-R1'
INSERT INTO EnquiryMaster (user_id, status, CID, CName, PName, CrState, district, Quantity, PrName, ModelName, value, EnquiredDate, enq_quo_no, enq_quo_date)
VALUES (6, 'Enquiry', 0, 'Harbour Works', 'Joseph Dias', 'Goa', 'Panaji', 1, 'Crane', 'HC-1', 500000, '2019-07-10', 'ENQ-6', '2019-07-10')
GO
-- Each single-product record carries its product's PID, as the form stores it.
UPDATE EnquiryMaster SET PID = (SELECT p.PID FROM ProductMaster p WHERE p.[Model Name] = EnquiryMaster.ModelName AND p.user_id = EnquiryMaster.user_id)
WHERE PID IS NULL AND ISNULL(ModelName, '') <> ''
GO
