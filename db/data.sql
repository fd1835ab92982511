-- The plainest starting data: one company (user_id 1), its employees, a client with a project.
INSERT INTO EmployeeMaster (user_id, EName, ECode, EUname, EPwd, ESentTo, Type, EEmail, EMobile)
VALUES (1, 'Admin User', 'E001', 'admin', 'admin', '', 'A', 'admin@example.com', '9000000001')
INSERT INTO EmployeeMaster (user_id, EName, ECode, EUname, EPwd, ESentTo, Type, EEmail, EMobile)
VALUES (1, 'Ravi Kumar', 'E002', 'ravi', 'ravi', 'E001', 'E', 'ravi@example.com', '9000000002')
INSERT INTO EmployeeMaster (user_id, EName, ECode, EUname, EPwd, ESentTo, Type, EEmail, EMobile)
VALUES (1, 'Sita Rao', 'E003', 'sita', 'sita', 'E001', 'E', 'sita@example.com', '9000000003')
GO
INSERT INTO ClientMaster (user_id, CName) VALUES (1, 'Western Builders')
INSERT INTO Project_master (user_id, PName, project_status, projectmanager_id, c_id) VALUES (1, 'Water Plant', 1, 2, 1)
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
INSERT INTO uploaddocuments (user_id, UploadedEID, DocumentName, FilePath) VALUES (1, 2, 'Site photo', '~/App_Data/site-photo.jpg')
GO
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Prepare the monthly report', '2019-07-01', '2019-07-05', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Visit the Water Plant site', '2019-07-08', '2019-07-08', 1)
INSERT INTO Task_master (user_id, emp_id, task_desc, start_date, end_date, added_by_admin) VALUES (1, 1, 'Own note', '2019-07-09', '2019-07-09', 0)
INSERT INTO task_employee_info (emp_id, user_id, admin_added_task) VALUES (1, 1, 1)
GO
INSERT INTO tb_Enquiry_end_status (user_id, Status_Name, Status_value, status_desc) VALUES (1, 'Enquiry/Quotation', 1, 'Order lost to a competitor')
INSERT INTO tb_Enquiry_end_status (user_id, Status_Name, Status_value, status_desc) VALUES (1, 'Leads', 2, 'Customer not interested')
GO
