-- A list's page size per user and grid (IFindDataService): paramName GridPageSize, funcName the grid, key the user, paramValue the size.
CREATE TABLE IF NOT EXISTS EAP_Finddata (paramName TEXT, funcName TEXT, [key] TEXT, paramValue TEXT);
