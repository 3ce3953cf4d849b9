-- The tables of the default database; each is created where it is missing.
-- Flags are 0 or 1; item_type is 0 for fixed literature, 1 for an unfixed citation.
CREATE TABLE IF NOT EXISTS items (
    id INTEGER PRIMARY KEY,
    category TEXT NOT NULL,
    item_type INTEGER NOT NULL DEFAULT 0,
    title TEXT,
    publication_title TEXT,
    year TEXT,
    is_primary_literature INTEGER NOT NULL DEFAULT 0,
    is_mine INTEGER NOT NULL DEFAULT 0,
    is_on_loan INTEGER NOT NULL DEFAULT 0,
    is_lent_out INTEGER NOT NULL DEFAULT 0,
    image BLOB
);
CREATE TABLE IF NOT EXISTS persons (
    id INTEGER PRIMARY KEY,
    surname TEXT,
    firstname TEXT,
    born TEXT,
    died TEXT,
    is_author INTEGER NOT NULL DEFAULT 0,
    is_editor INTEGER NOT NULL DEFAULT 0,
    is_performer INTEGER NOT NULL DEFAULT 0,
    is_contact INTEGER NOT NULL DEFAULT 0,
    photo BLOB
);
CREATE TABLE IF NOT EXISTS item_authors (
    item INTEGER NOT NULL REFERENCES items(id),
    person INTEGER NOT NULL REFERENCES persons(id),
    position INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS contexts (
    id INTEGER PRIMARY KEY,
    name TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS item_contexts (
    item INTEGER NOT NULL REFERENCES items(id),
    context INTEGER NOT NULL REFERENCES contexts(id),
    position INTEGER NOT NULL DEFAULT 0
);
