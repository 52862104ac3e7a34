-- Storage of the Suspend Service Setup screen. Key 1 means "not set", so stored keys start at 2.
CREATE TABLE LineItemSetup (
	LineItemSetupKey INTEGER PRIMARY KEY AUTOINCREMENT,
	Code TEXT NOT NULL,
	AccountType TEXT NOT NULL
);
CREATE TABLE SuspendServiceSetup (
	SuspendServiceSetupKey INTEGER PRIMARY KEY AUTOINCREMENT,
	CreditLineItemSetupKey INTEGER NOT NULL,
	DebitLineItemSetupKey INTEGER NOT NULL
);
INSERT INTO sqlite_sequence (name, seq) VALUES ('LineItemSetup', 1), ('SuspendServiceSetup', 1);
