-- Rows of the sample catalogue (schema: ../Dial/Catalogue.sql), run by make.sh from this folder.
-- Two product types, three families, five articles, each with an LDT file from ldt/. Pictures are
-- blank placeholder PNGs; the datasheet is a placeholder.

INSERT INTO SearchTable VALUES (101, 1031), (102, 1031), (103, 1031), (104, 1031), (105, 1031);

-- Pictures of the product type groups (1, 2), the family groups (11, 12, 13) and article 101.
INSERT INTO Files VALUES
    (1, 1, 'downlights.png', 'Picture', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (2, 2, 'spots.png', 'Picture', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (11, 11, 'alpha.png', 'Picture', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (12, 12, 'beta.png', 'Picture', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (13, 13, 'gamma.png', 'Picture', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (701, 101, 'alpha-1.png', 'Picture', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (702, 101, 'alpha-1-sketch.png', 'Sketch', 1, 0, X'89504e470d0a1a0a0000000d4948445200000001000000010802000000907753de0000000c49444154789c63f8ffff3f0005fe02fe0def46b80000000049454e44ae426082'),
    (601, 101, 'alpha-1.pdf', 'Datasheet', 28, 1031, CAST('%PDF placeholder' AS BLOB));
INSERT INTO Files VALUES
    (501, 0, 'narrow.ldt', 'LDC', 2, 0, readfile('ldt/narrow.ldt')),
    (502, 0, 'wide.ldt', 'LDC', 2, 0, readfile('ldt/wide.ldt')),
    (503, 0, 'spot.ldt', 'LDC', 2, 0, readfile('ldt/spot.ldt'));

INSERT INTO Groups VALUES (1, 1), (2, 2), (11, 11), (12, 12), (13, 13);
INSERT INTO Articles VALUES (101), (102), (103), (104), (105);
INSERT INTO LightEmittingSurfaces VALUES (101, 101, 0, 501), (102, 102, 0, 502), (103, 103, 0, 502), (104, 104, 0, 503), (105, 105, 0, 503);
