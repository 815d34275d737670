-- 监控（005）: 自定义监控项(ServiceMonitor?args=Name)所执行的程序集(程序目录下)与类(有无参的Execute方法)，系统数据源
CREATE TABLE IF NOT EXISTS EAP_MonitorConfig (Name TEXT, AssemblyName TEXT, ClassName TEXT);
