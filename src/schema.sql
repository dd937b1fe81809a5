-- The tables that the back office's Preferences pages read and write.
CREATE TABLE IF NOT EXISTS property (
    HeadOrBranch INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS productlevel (
    ProductLevelID INT NOT NULL PRIMARY KEY,
    ProductLevelCode VARCHAR(50) NOT NULL,
    ProductLevelName VARCHAR(200) NOT NULL,
    deleted TINYINT NOT NULL DEFAULT 0,
    isshop TINYINT NOT NULL DEFAULT 0,
    mastershop INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS delivery_addressarealvshoplink (
    AreaLV1ID INT NOT NULL,
    ProductLevelID INT NOT NULL
);
