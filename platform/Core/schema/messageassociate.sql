CREATE TABLE IF NOT EXISTS SM_MessageAssociateInfo (id TEXT, messageObject TEXT, associatetype TEXT, associatefield TEXT, associateSelectField TEXT, isuse INTEGER);
