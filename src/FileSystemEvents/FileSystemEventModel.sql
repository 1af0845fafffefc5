CREATE TABLE IF NOT EXISTS Folders (
	FolderId uniqueidentifier NOT NULL PRIMARY KEY,
	Path nvarchar NOT NULL,
	IncludeSubfolders bit NOT NULL,
	IncludeChanged bit NOT NULL,
	IncludeCreated bit NOT NULL,
	IncludeDeleted bit NOT NULL,
	IncludeRenamed bit NOT NULL,
	Filter nvarchar NOT NULL,
	RecentItems int NOT NULL,
	Enabled bit NOT NULL,
	LastUpdated datetime NOT NULL,
	FilterExcludeMatches bit NOT NULL
);

CREATE TABLE IF NOT EXISTS FolderItems (
	FolderItemId uniqueidentifier NOT NULL PRIMARY KEY,
	Time datetime NOT NULL,
	Type int NOT NULL,
	Path nvarchar NOT NULL,
	OldPath nvarchar NOT NULL,
	User nvarchar NOT NULL,
	FolderId uniqueidentifier NOT NULL REFERENCES Folders (FolderId) ON DELETE CASCADE
);
