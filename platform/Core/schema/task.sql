-- 018: background task records and their progress
CREATE TABLE IF NOT EXISTS EAP_TaskInfo (Id INTEGER PRIMARY KEY AUTOINCREMENT, TaskId TEXT, UserInfo TEXT, Parameters TEXT, FunctionCode TEXT,
  Status INTEGER, Result TEXT, CreatedTime TEXT, EndTime TEXT, BeginTime TEXT, TraceId TEXT, SId TEXT, RequestId TEXT);
CREATE TABLE IF NOT EXISTS EAP_TaskProcessInfo (Id INTEGER PRIMARY KEY AUTOINCREMENT, TaskId TEXT, "Percent" TEXT, Text TEXT, Tag TEXT);
