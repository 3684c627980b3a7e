-- Fragenkatalog.sql: the question catalogue shipped with the app. The build turns it into the
-- embedded resource Bueffeln.Config.Fragenkatalog.sqlite with sqlite3 (Bueffeln.csproj); on first
-- start DbFileHandler copies that file into the app's data folder as the local database.
--
-- Schema: the tables sqlite-net makes from the 004 Database classes (GeneralAccess.RunCreateTables
-- creates the same tables, so both agree). The learner's tables (Scores, FrageScore, ...) ship empty.
--
-- Answer data per question type (Frage.Fragentyp, FragenTyp in 004):
--   1 MultipleChoice, 12 AnswerVariation: one Antwort per choice, IsKorrekt marks the right ones.
--   2 Freitext: one Antwort holding the model answer; the learner grades himself.
--   3 Input: one Antwort whose text holds the gaps as [inp]solution[/inp].
--   4 Select: one Antwort whose text holds [select]set;nr[/select] (set = AntwortAuswahl.AntwortSet,
--     nr = Nr of the right AntwortAuswahl; several right ones as nr1♣nr2); the choices are AntwortAuswahl rows.
--   5 Zuordnung: one Antwort per term, Zuordnung = number of the matching item in the question text.
--   13 ImageSelection: picture in the question text; one Antwort per area, text = JSON
--     AntwortImageSelectionConfig {Height, Width, Top, Left}, IsKorrekt marks the area to tap.
--   14 MultiImageSelection, 15 TextSequenz: Zuordnung = position (1..n) in the right order.
--   11 ImageSwipe: question text = JSON FrageImageSwipeConfig {fragentext, baseImage, dropSections};
--     Antwort text = JSON AntwortImageSwipeConfig {draggableImg, index}; right when each picture lies
--     on the drop section with its index.
--   16 SwipePool: IsKorrekt marks the cards that belong in the pool.
--   17 SwipePoolLetters: one Antwort holding the word (alternatives after "//").
-- Pictures are Bild rows found by Filename and the id of their question/answer ([img]name[/img]).

BEGIN TRANSACTION;

CREATE TABLE IF NOT EXISTS "Antwort" (
"obj_id" varchar primary key not null ,
"Antworttext" varchar ,
"IsKorrekt" integer ,
"Nr" integer ,
"frage_id" varchar ,
"Zuordnung" integer ,
"hinweis" varchar );
CREATE TABLE IF NOT EXISTS "AntwortAuswahl" (
"obj_id" varchar primary key not null ,
"antwort_id" varchar ,
"Nr" integer ,
"AntwortSet" integer ,
"Text" varchar ,
"hinweis" varchar );
CREATE TABLE IF NOT EXISTS "Bild" (
"obj_id" varchar primary key not null ,
"Bemerkung" varchar ,
"ContentType" varchar ,
"Daten" blob ,
"Filename" varchar ,
"frage_id" varchar ,
"antwort_id" varchar ,
"GroupId" varchar ,
"video_id" varchar ,
"thema_id" varchar ,
"Type" varchar ,
"theorie_id" varchar );
CREATE TABLE IF NOT EXISTS "Datei" (
"obj_id" varchar primary key not null ,
"Bemerkung" varchar ,
"ContentType" varchar ,
"Daten" blob ,
"Filename" varchar ,
"frage_id" varchar ,
"antwort_id" varchar ,
"theorie_id" varchar );
CREATE TABLE IF NOT EXISTS "Frage" (
"obj_id" varchar primary key not null ,
"Antworttext" varchar ,
"ErfasstAm" varchar ,
"ErfasstVon" varchar ,
"Fragentext" varchar ,
"IsMultipleChoice" integer ,
"Nr" integer ,
"thema_id" varchar ,
"kapitel_id" varchar ,
"unterkapitel_id" varchar ,
"hinweis" varchar ,
"punkte" integer ,
"IsGrundstoff" integer ,
"IsMultipleChoiceExt" integer ,
"MultipleChoiceExtAnz" integer ,
"OrgId" varchar ,
"Fragentyp" integer ,
"theorie_id" varchar ,
"FrageAktualisiertAm" integer );
CREATE TABLE IF NOT EXISTS "FrageScore" (
"frage_id" varchar primary key not null ,
"followUpDate" integer ,
"score" float ,
"correctInRow" integer );
CREATE UNIQUE INDEX "FrageScore_frage_id" on "FrageScore"("frage_id");
CREATE TABLE IF NOT EXISTS "GemerkteFrage" (
"frage_id" varchar primary key not null ,
"isgemerkt" integer ,
"savetime" integer );
CREATE UNIQUE INDEX "GemerkteFrage_frage_id" on "GemerkteFrage"("frage_id");
CREATE TABLE IF NOT EXISTS "Kapitel" (
"obj_id" varchar primary key not null ,
"Bemerkung" varchar ,
"Bezeichnung" varchar ,
"IsMitUnterkapiteln" integer ,
"IsProbekapitel" integer ,
"Nr" integer ,
"thema_id" varchar ,
"IsPruefung" integer ,
"PruefungAnzFragen" integer ,
"PruefungKorrekt" integer ,
"IsPruefungOnly" integer ,
"IsAktiv" integer ,
"InAppId" varchar );
CREATE TABLE IF NOT EXISTS "Legal" (
"obj_id" varchar primary key not null ,
"Bezeichnung" varchar ,
"Aenderungsdatum" integer ,
"Text" varchar );
CREATE TABLE IF NOT EXISTS "PruefungAuswertung" (
"obj_id" integer primary key autoincrement not null ,
"thema_id" varchar ,
"AnzahlFragen" integer ,
"BestandenBei" integer ,
"AnzahlFragenRichtig" integer ,
"Bestanden" integer ,
"SaveTime" integer not null );
CREATE UNIQUE INDEX "PruefungAuswertung_obj_id" on "PruefungAuswertung"("obj_id");
CREATE TABLE IF NOT EXISTS "PruefungAuswertungAntwort" (
"obj_id" integer primary key autoincrement not null ,
"pruefungauswertung_id" integer not null ,
"frage_id" varchar not null ,
"Nr" integer ,
"ResolveParams" varchar );
CREATE UNIQUE INDEX "PruefungAuswertungAntwort_obj_id" on "PruefungAuswertungAntwort"("obj_id");
CREATE TABLE IF NOT EXISTS "PruefungAuswertungItem" (
"obj_id" integer primary key autoincrement not null ,
"pruefungauswertung_id" integer not null ,
"Name" varchar ,
"KapitelNr" integer ,
"AnzahlFragen" integer ,
"BestandenBei" integer ,
"RichtigBeantwortet" integer ,
"Bestanden" integer );
CREATE UNIQUE INDEX "PruefungAuswertungItem_obj_id" on "PruefungAuswertungItem"("obj_id");
CREATE TABLE IF NOT EXISTS "ReportedException" (
"ExceptionKey" varchar primary key not null );
CREATE TABLE IF NOT EXISTS "Scores" (
"id" integer primary key autoincrement not null ,
"frage_id" varchar not null ,
"savetime" integer not null ,
"score" float ,
"SyncedFlag" integer ,
"Lernalgorithmus" integer );
CREATE UNIQUE INDEX "Scores_id" on "Scores"("id");
CREATE TABLE IF NOT EXISTS "Tageswerte" (
"id" integer primary key autoincrement not null ,
"savetime" integer not null ,
"correct" integer not null ,
"false" integer not null ,
"score" float not null );
CREATE UNIQUE INDEX "Tageswerte_id" on "Tageswerte"("id");
CREATE TABLE IF NOT EXISTS "Thema" (
"obj_id" varchar primary key not null ,
"Beschreibung" varchar ,
"Bezeichnung" varchar ,
"Copyright" varchar ,
"SitemapDescription" varchar ,
"IPhoneTitel" varchar ,
"IPhoneBeschreibung" varchar ,
"LastUpdate" varchar ,
"ProbeProzent" float ,
"ServiceEmail" varchar ,
"Gebiet_id" varchar ,
"Mandant_id" varchar ,
"PruefungAktiv" integer ,
"PruefungDauer" integer ,
"PruefungKapitelweise" integer ,
"PruefungAnzFragen" integer ,
"PruefungKorrekt" integer ,
"PruefungKorrektProz" integer ,
"PruefungBeschreibung" varchar ,
"InAppId" varchar ,
"AppKostenlos" integer ,
"GruppenKz" varchar ,
"WerbungIntervall" integer ,
"PruefungAbLernstand" float ,
"IsAvailable" integer ,
"BereitsMotiviert" float );
CREATE TABLE IF NOT EXISTS "Unterkapitel" (
"obj_id" varchar primary key not null ,
"Bemerkung" varchar ,
"Bezeichnung" varchar ,
"Nr" integer ,
"kapitel_id" varchar ,
"IsProbekapitel" integer );
CREATE TABLE IF NOT EXISTS "Version" (
"id" varchar primary key not null ,
"version" varchar not null );
CREATE TABLE IF NOT EXISTS "Video" (
"obj_id" varchar primary key not null ,
"Name" varchar ,
"Width" integer ,
"Height" integer ,
"Bemerkung" varchar ,
"vorschaubild_id" varchar ,
"endebild_id" varchar ,
"datei_id" varchar ,
"frage_id" varchar ,
"antwort_id" varchar ,
"theorie_id" varchar );
CREATE TABLE IF NOT EXISTS "DbSetting" (
"obj_id" varchar primary key not null ,
"gebiet_id" varchar ,
"thema_id" varchar ,
"Key" varchar ,
"Value" varchar );
CREATE TABLE IF NOT EXISTS "Werbelink" (
"obj_id" varchar primary key not null ,
"GebietId" varchar ,
"Nummer" varchar ,
"Link" varchar ,
"Width" integer ,
"Height" integer );
CREATE TABLE IF NOT EXISTS "Gebiet" (
"obj_id" varchar primary key not null ,
"Bezeichnung" varchar ,
"Icon_id" varchar );
CREATE TABLE IF NOT EXISTS "Mandant" (
"obj_id" varchar primary key not null ,
"Bezeichnung" varchar ,
"Icon_id" varchar );
CREATE TABLE IF NOT EXISTS "Theorie" (
"obj_id" varchar primary key not null ,
"thema_id" varchar ,
"TheorieKapitelID" varchar ,
"TheorieUnterkapitelID" varchar ,
"Nr" integer ,
"Bezeichnung" varchar ,
"Text" varchar );
CREATE TABLE IF NOT EXISTS "TheorieKapitel" (
"obj_id" varchar primary key not null ,
"Nr" integer ,
"Bezeichnung" varchar ,
"hasUnterkapitel" integer ,
"isAktiv" integer ,
"thema_id" varchar );
CREATE TABLE IF NOT EXISTS "TheorieUnterkapitel" (
"obj_id" varchar primary key not null ,
"Oberkapitel" varchar ,
"Nr" integer ,
"Bezeichnung" varchar ,
"thema_id" varchar );
CREATE TABLE IF NOT EXISTS "TheorieScore" (
"theorie_id" varchar primary key not null ,
"watched" integer ,
"viewDate" integer ,
"MyProperty" integer );
CREATE UNIQUE INDEX "TheorieScore_theorie_id" on "TheorieScore"("theorie_id");
CREATE TABLE IF NOT EXISTS "AktivesThema" (
"thema_id" varchar primary key not null );

-- a 1x1 picture stands in for every image of the catalogue
CREATE TEMP TABLE Pixel (Daten BLOB);
INSERT INTO Pixel VALUES (X'89504E470D0A1A0A0000000D4948445200000001000000010802000000907753DE0000000C49444154789C633870E0000004840241E18DAF270000000049454E44AE426082');

-- ---------------------------------------------------------------------------------------------
-- Mandant, areas (Gebiet: the multi-area start of 013 groups the topics by Gebiet_id), legal texts
-- ---------------------------------------------------------------------------------------------
INSERT INTO Mandant (obj_id, Bezeichnung) VALUES ('b0e1f1e5-0000-4000-8000-000000000001', 'Büffeln');

INSERT INTO Gebiet (obj_id, Bezeichnung) VALUES
 ('G-ALLGEMEIN', 'Allgemeinwissen'),
 ('9f21c347-9d0c-476d-accc-172113fa8f40', 'Jagdschein'),
 ('G-FUNK', 'Amateurfunk'),
 ('G-WASSERSPORT', 'Wassersport'),
 ('G-FUEHRERSCHEIN', 'Führerschein'),
 ('G-SACHKUNDE', 'Sachkunde');

INSERT INTO Legal (obj_id, Bezeichnung, Aenderungsdatum, Text) VALUES
 ('L-IMPRESSUM', 'Impressum', 1704067200, 'Büffeln Lernsysteme
Musterstraße 1
12345 Musterstadt

E-Mail: info@study-app.example
Verantwortlich für den Inhalt: die Redaktion von Büffeln.'),
 ('L-DATENSCHUTZ', 'Datenschutz', 1704067200, 'Die App speichert deinen Lernstand auf deinem Gerät. Nur wenn du dich mit einem Büffeln-Konto anmeldest, werden Benutzername, E-Mail-Adresse und Lernstand an unseren Server übertragen, um ihn zwischen deinen Geräten abzugleichen. Fehlerberichte enthalten keine persönlichen Daten außer den Angaben, die du selbst einträgst. Du kannst dein Konto jederzeit im Profil löschen.'),
 ('L-AGB', 'AGB', 1704067200, '1. Büffeln stellt Fragenkataloge zum Lernen bereit. Jedes Thema kann kostenlos getestet werden.
2. Die Vollversion eines Themas wird über den Store gekauft und gilt für das Konto im Store.
3. Die Fragen werden sorgfältig gepflegt; für den Erfolg in einer Prüfung wird keine Gewähr übernommen.
4. Es gilt deutsches Recht.');

-- ---------------------------------------------------------------------------------------------
-- The plain topic: chapters with sub-chapters, every question type, theory; group TASCHENRECHNER
-- gives it the calculator of 018 (which names no group)
-- ---------------------------------------------------------------------------------------------
INSERT INTO Thema (obj_id, Beschreibung, Bezeichnung, Copyright, IPhoneTitel, IPhoneBeschreibung, LastUpdate, ProbeProzent, ServiceEmail, Gebiet_id, Mandant_id,
                   PruefungAktiv, PruefungDauer, PruefungKapitelweise, PruefungAnzFragen, PruefungKorrekt, PruefungKorrektProz, PruefungBeschreibung,
                   InAppId, AppKostenlos, GruppenKz, WerbungIntervall, PruefungAbLernstand, IsAvailable, BereitsMotiviert) VALUES
 ('T-ALLGEMEIN', 'Fragen aus Geografie und Natur in allen Fragearten der App.', 'Allgemeinwissen', '© Büffeln', 'Allgemeinwissen', 'Fragen aus Geografie und Natur',
  '2024-01-01 00:00:00', 0.5, 'info@study-app.example', 'G-ALLGEMEIN', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 15, 1, 8, 0, 75, 'Die Prüfung besteht aus je 4 zufälligen Fragen der Kapitel Geografie und Natur. Du hast 15 Minuten Zeit und bestehst mit 3 richtigen Antworten in jedem Kapitel.',
  'allgemeinwissen', 0, 'TASCHENRECHNER', 5, 0, 1, 0);

INSERT INTO Kapitel (obj_id, Bezeichnung, IsMitUnterkapiteln, IsProbekapitel, Nr, thema_id, IsPruefung, PruefungAnzFragen, PruefungKorrekt, IsPruefungOnly, IsAktiv, InAppId) VALUES
 ('K-ALLG-GEO', 'Geografie', 1, 0, 1, 'T-ALLGEMEIN', 1, 4, 3, 0, 1, NULL),
 ('K-ALLG-NATUR', 'Natur', 0, 0, 2, 'T-ALLGEMEIN', 1, 4, 3, 0, 1, NULL);

INSERT INTO Unterkapitel (obj_id, Bezeichnung, Nr, kapitel_id, IsProbekapitel) VALUES
 ('UK-ALLG-DE', 'Deutschland', 1, 'K-ALLG-GEO', 0),
 ('UK-ALLG-EU', 'Europa', 2, 'K-ALLG-GEO', 0);

INSERT INTO TheorieKapitel (obj_id, Nr, Bezeichnung, hasUnterkapitel, isAktiv, thema_id) VALUES
 ('TK-ALLG-GEO', 1, 'Geografie', 0, 1, 'T-ALLGEMEIN');
INSERT INTO Theorie (obj_id, thema_id, TheorieKapitelID, TheorieUnterkapitelID, Nr, Bezeichnung, Text) VALUES
 ('TH-ALLG-HAUPTSTADT', 'T-ALLGEMEIN', 'TK-ALLG-GEO', NULL, 1, 'Hauptstädte', 'Eine [b]Hauptstadt[/b] ist der Sitz der Regierung eines Landes. Die Hauptstadt Deutschlands ist seit 1990 Berlin; bis dahin war Bonn Sitz der Bundesregierung.'),
 ('TH-ALLG-FLUESSE', 'T-ALLGEMEIN', 'TK-ALLG-GEO', NULL, 2, 'Flüsse', 'Der [b]Rhein[/b] ist mit 865 km Strecke in Deutschland der längste Fluss des Landes, gefolgt von Elbe und Donau.');

INSERT INTO Frage (obj_id, Fragentext, IsMultipleChoice, Nr, thema_id, kapitel_id, unterkapitel_id, hinweis, punkte, IsGrundstoff, IsMultipleChoiceExt, MultipleChoiceExtAnz, OrgId, Fragentyp, theorie_id, FrageAktualisiertAm) VALUES
 ('F-ALLG-01', 'Welche Stadt ist die Hauptstadt Deutschlands?', 1, 1, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-DE', 'Seit 1990 ist sie wieder Hauptstadt.', 0, 0, 0, 0, NULL, 1, 'TH-ALLG-HAUPTSTADT', 1704067200),
 ('F-ALLG-02', 'Ergänze den Satz.', 0, 2, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-DE', NULL, 0, 0, 0, 0, NULL, 3, 'TH-ALLG-FLUESSE', 1704067200),
 ('F-ALLG-03', 'Wähle das richtige Bundesland.', 0, 3, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-DE', NULL, 0, 0, 0, 0, NULL, 4, NULL, 1704067200),
 ('F-ALLG-04', 'Welche Länder grenzen an Deutschland?', 1, 4, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-EU', NULL, 0, 0, 1, 3, NULL, 12, NULL, 1704067200),
 ('F-ALLG-05', 'Ordne jedem Land seine Hauptstadt zu: 1 = Paris, 2 = Rom, 3 = Madrid.', 0, 5, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-EU', NULL, 0, 0, 0, 0, NULL, 5, NULL, 1704067200),
 ('F-ALLG-06', 'Tippe auf der Karte auf Italien. [img]europa.png[/img]', 0, 6, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-EU', NULL, 0, 0, 0, 0, NULL, 13, NULL, 1704067200),
 ('F-ALLG-07', 'Tippe die Flaggen von Norden nach Süden an: Dänemark, Deutschland, Italien.', 0, 7, 'T-ALLGEMEIN', 'K-ALLG-GEO', 'UK-ALLG-EU', NULL, 0, 0, 0, 0, NULL, 14, NULL, 1704067200),
 ('F-ALLG-08', 'Warum ist der Himmel am Tag blau?', 0, 8, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, 'Denk an das Sonnenlicht und die Luft.', 0, 0, 0, 0, NULL, 2, NULL, 1704067200),
 ('F-ALLG-09', 'Bringe die Jahreszeiten in die richtige Reihenfolge, beginnend mit dem Frühling.', 0, 9, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, NULL, 0, 0, 0, 0, NULL, 15, NULL, 1704067200),
 ('F-ALLG-10', 'Welche dieser Tiere sind Säugetiere? Lege sie in den Korb.', 0, 10, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, NULL, 0, 0, 0, 0, NULL, 16, NULL, 1704067200),
 ('F-ALLG-11', 'Welches Tier hat einen Rüssel? Setze das Wort aus den Buchstaben zusammen.', 0, 11, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, NULL, 0, 0, 0, 0, NULL, 17, NULL, 1704067200),
 ('F-ALLG-12', '{"fragentext":"Ziehe jedes Tier in seinen Lebensraum: Wasser oben, Wald unten.","baseImage":"lebensraum.png","dropSections":[{"index":1,"height":50,"width":100,"top":0,"left":0},{"index":2,"height":50,"width":100,"top":50,"left":0}]}', 0, 12, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, NULL, 0, 0, 0, 0, NULL, 11, NULL, 1704067200),
 ('F-ALLG-13', 'Welcher Planet ist der Sonne am nächsten?', 1, 13, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, NULL, 0, 0, 0, 0, NULL, 1, NULL, 1704067200),
 ('F-ALLG-14', 'Welche dieser Bäume sind Laubbäume?', 1, 14, 'T-ALLGEMEIN', 'K-ALLG-NATUR', NULL, NULL, 0, 0, 0, 0, NULL, 1, NULL, 1704067200);

INSERT INTO Antwort (obj_id, Antworttext, IsKorrekt, Nr, frage_id, Zuordnung, hinweis) VALUES
 ('A-ALLG-01-1', 'Berlin', 1, 1, 'F-ALLG-01', 0, NULL),
 ('A-ALLG-01-2', 'Bonn', 0, 2, 'F-ALLG-01', 0, 'Bonn war bis 1990 Sitz der Bundesregierung.'),
 ('A-ALLG-01-3', 'Hamburg', 0, 3, 'F-ALLG-01', 0, NULL),
 ('A-ALLG-02-1', 'Der längste Fluss Deutschlands ist der [inp]Rhein[/inp], die höchste Zahl auf einem Würfel ist [inp]6[/inp].', 1, 1, 'F-ALLG-02', 0, NULL),
 ('A-ALLG-03-1', 'Die Zugspitze liegt in [select]1;2[/select], der Brocken in [select]2;3[/select].', 1, 1, 'F-ALLG-03', 0, NULL),
 ('A-ALLG-04-1', 'Polen', 1, 1, 'F-ALLG-04', 0, NULL),
 ('A-ALLG-04-2', 'Dänemark', 1, 2, 'F-ALLG-04', 0, NULL),
 ('A-ALLG-04-3', 'Österreich', 1, 3, 'F-ALLG-04', 0, NULL),
 ('A-ALLG-04-4', 'Spanien', 0, 4, 'F-ALLG-04', 0, NULL),
 ('A-ALLG-04-5', 'Schweden', 0, 5, 'F-ALLG-04', 0, NULL),
 ('A-ALLG-05-1', 'Frankreich', 1, 1, 'F-ALLG-05', 1, NULL),
 ('A-ALLG-05-2', 'Italien', 1, 2, 'F-ALLG-05', 2, NULL),
 ('A-ALLG-05-3', 'Spanien', 1, 3, 'F-ALLG-05', 3, NULL),
 ('A-ALLG-06-1', '{"Height":40,"Width":20,"Top":55,"Left":45}', 1, 1, 'F-ALLG-06', 0, NULL),
 ('A-ALLG-06-2', '{"Height":30,"Width":30,"Top":10,"Left":40}', 0, 2, 'F-ALLG-06', 0, NULL),
 ('A-ALLG-06-3', '{"Height":30,"Width":25,"Top":50,"Left":5}', 0, 3, 'F-ALLG-06', 0, NULL),
 ('A-ALLG-07-1', '[img]flagge_dk.png[/img]', 1, 1, 'F-ALLG-07', 1, NULL),
 ('A-ALLG-07-2', '[img]flagge_de.png[/img]', 1, 2, 'F-ALLG-07', 2, NULL),
 ('A-ALLG-07-3', '[img]flagge_it.png[/img]', 1, 3, 'F-ALLG-07', 3, NULL),
 ('A-ALLG-08-1', 'Das Sonnenlicht wird an den Luftteilchen gestreut, blaues Licht viel stärker als rotes. Deshalb kommt von überall am Himmel blaues Licht zu uns.', 1, 1, 'F-ALLG-08', 0, NULL),
 ('A-ALLG-09-1', 'Frühling', 1, 1, 'F-ALLG-09', 1, NULL),
 ('A-ALLG-09-2', 'Sommer', 1, 2, 'F-ALLG-09', 2, NULL),
 ('A-ALLG-09-3', 'Herbst', 1, 3, 'F-ALLG-09', 3, NULL),
 ('A-ALLG-09-4', 'Winter', 1, 4, 'F-ALLG-09', 4, NULL),
 ('A-ALLG-10-1', 'Hund', 1, 1, 'F-ALLG-10', 0, NULL),
 ('A-ALLG-10-2', 'Wal', 1, 2, 'F-ALLG-10', 0, NULL),
 ('A-ALLG-10-3', 'Forelle', 0, 3, 'F-ALLG-10', 0, NULL),
 ('A-ALLG-10-4', 'Adler', 0, 4, 'F-ALLG-10', 0, NULL),
 ('A-ALLG-11-1', 'ELEFANT', 1, 1, 'F-ALLG-11', 0, NULL),
 ('A-ALLG-12-1', '{"draggableImg":"fisch.png","index":1,"replaceImg":""}', 1, 1, 'F-ALLG-12', 1, NULL),
 ('A-ALLG-12-2', '{"draggableImg":"reh.png","index":2,"replaceImg":""}', 1, 2, 'F-ALLG-12', 2, NULL),
 ('A-ALLG-13-1', 'Merkur', 1, 1, 'F-ALLG-13', 0, NULL),
 ('A-ALLG-13-2', 'Venus', 0, 2, 'F-ALLG-13', 0, NULL),
 ('A-ALLG-13-3', 'Mars', 0, 3, 'F-ALLG-13', 0, NULL),
 ('A-ALLG-14-1', 'Buche', 1, 1, 'F-ALLG-14', 0, NULL),
 ('A-ALLG-14-2', 'Eiche', 1, 2, 'F-ALLG-14', 0, NULL),
 ('A-ALLG-14-3', 'Fichte', 0, 3, 'F-ALLG-14', 0, NULL),
 ('A-ALLG-14-4', 'Kiefer', 0, 4, 'F-ALLG-14', 0, NULL);

INSERT INTO AntwortAuswahl (obj_id, antwort_id, Nr, AntwortSet, Text, hinweis) VALUES
 ('AA-ALLG-03-1', 'A-ALLG-03-1', 1, 1, 'Hessen', NULL),
 ('AA-ALLG-03-2', 'A-ALLG-03-1', 2, 1, 'Bayern', NULL),
 ('AA-ALLG-03-3', 'A-ALLG-03-1', 3, 1, 'Sachsen', NULL),
 ('AA-ALLG-03-4', 'A-ALLG-03-1', 1, 2, 'Bayern', NULL),
 ('AA-ALLG-03-5', 'A-ALLG-03-1', 2, 2, 'Thüringen', NULL),
 ('AA-ALLG-03-6', 'A-ALLG-03-1', 3, 2, 'Sachsen-Anhalt', 'Der Brocken ist der höchste Berg des Harzes.');

INSERT INTO Bild (obj_id, ContentType, Daten, Filename, frage_id, antwort_id, thema_id, Type) VALUES
 ('B-ALLG-06', 'image/png', (SELECT Daten FROM Pixel), 'europa.png', 'F-ALLG-06', NULL, NULL, NULL),
 ('B-ALLG-07-1', 'image/png', (SELECT Daten FROM Pixel), 'flagge_dk.png', NULL, 'A-ALLG-07-1', NULL, NULL),
 ('B-ALLG-07-2', 'image/png', (SELECT Daten FROM Pixel), 'flagge_de.png', NULL, 'A-ALLG-07-2', NULL, NULL),
 ('B-ALLG-07-3', 'image/png', (SELECT Daten FROM Pixel), 'flagge_it.png', NULL, 'A-ALLG-07-3', NULL, NULL),
 ('B-ALLG-12', 'image/png', (SELECT Daten FROM Pixel), 'lebensraum.png', 'F-ALLG-12', NULL, NULL, NULL),
 ('B-ALLG-12-1', 'image/png', (SELECT Daten FROM Pixel), 'fisch.png', NULL, 'A-ALLG-12-1', NULL, NULL),
 ('B-ALLG-12-2', 'image/png', (SELECT Daten FROM Pixel), 'reh.png', NULL, 'A-ALLG-12-2', NULL, NULL);

-- ---------------------------------------------------------------------------------------------
-- One small topic per extension group (Thema.GruppenKz as the extension's Constants name it)
-- ---------------------------------------------------------------------------------------------
INSERT INTO Thema (obj_id, Beschreibung, Bezeichnung, Copyright, LastUpdate, ProbeProzent, Gebiet_id, Mandant_id,
                   PruefungAktiv, PruefungDauer, PruefungKapitelweise, PruefungAnzFragen, PruefungKorrekt, PruefungKorrektProz, PruefungBeschreibung,
                   InAppId, AppKostenlos, GruppenKz, WerbungIntervall, PruefungAbLernstand, IsAvailable, BereitsMotiviert) VALUES
 -- 005 Jagdscheine
 ('T-TIERSPUREN', 'Fährten und Spuren des heimischen Wildes erkennen.', 'Tierspuren', '© Büffeln', '2024-01-01 00:00:00', 0, '9f21c347-9d0c-476d-accc-172113fa8f40', 'b0e1f1e5-0000-4000-8000-000000000001',
  0, 0, 0, 0, 0, 0, NULL, 'tierspuren', 0, 'TIERSPUREN', 5, 0, 1, 0),
 ('T-JAGDSIGNALE', 'Jagdhornsignale erkennen.', 'Jagdsignale', '© Büffeln', '2024-01-01 00:00:00', 0, '9f21c347-9d0c-476d-accc-172113fa8f40', 'b0e1f1e5-0000-4000-8000-000000000001',
  0, 0, 0, 0, 0, 0, NULL, 'jagdsignale', 0, 'JAGDSIGNALE', 5, 0, 1, 0),
 -- 009/010 Amateurfunk Klasse A
 ('T-AFU-A', 'Fragen zur Amateurfunkprüfung Klasse A.', 'Amateurfunk Klasse A', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-FUNK', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 210, 0, 6, 0, 75, 'Prüfung wie bei der Bundesnetzagentur, getrennt nach Prüfungsteilen.', 'amateurfunka', 0, 'AMATEURFUNKKLASSEA', 5, 0, 1, 0),
 -- 009/011 Amateurfunk Klasse E
 ('T-AFU-E', 'Fragen zur Amateurfunkprüfung Klasse E.', 'Amateurfunk Klasse E', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-FUNK', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 180, 0, 6, 0, 75, 'Prüfung wie bei der Bundesnetzagentur, getrennt nach Prüfungsteilen.', 'amateurfunke', 0, 'AMATEURFUNKKLASSEE', 5, 0, 1, 0),
 -- 012 Bodenseepatent
 ('T-BODENSEE', 'Fragen zum Bodenseeschifferpatent für Motorboot und Segelboot.', 'Bodenseeschifferpatent', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-WASSERSPORT', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 80, 0, 5, 0, 75, 'Die Prüfungszeit richtet sich nach den gewählten Scheinen.', 'bodensee', 0, 'BODENSEESCHIFFERPATENT', 5, 0, 1, 0),
 -- 014 Führerscheine: points per question (Frage.punkte), OrgId gives the exam chapter (1.1. ... 2.)
 ('T-KLASSE-B', 'Theoriefragen für den Führerschein Klasse B.', 'Führerschein Klasse B', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-FUEHRERSCHEIN', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 45, 0, 30, 0, 0, 'Bestanden mit höchstens 10 Fehlerpunkten, davon höchstens eine falsch beantwortete 5-Punkte-Frage.', 'klasseb', 0, 'KLASSE-B', 5, 0, 1, 0),
 -- 015 Giftschein
 ('T-GIFTSCHEIN', 'Sachkunde für den Umgang mit Giften.', 'Giftschein', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-SACHKUNDE', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 80, 0, 4, 0, 75, 'Prüfung zur Sachkunde nach der Chemikalien-Verbotsverordnung.', 'giftschein', 0, 'GIFTSCHEIN', 5, 0, 1, 0),
 -- 016 Landeshundegesetz (the extension names no group; LANDESHUNDEGESETZ is given here); no ProbeProzent: its 5 % apply
 ('T-LANDESHUNDEGESETZ', 'Sachkunde nach dem Landeshundegesetz.', 'Landeshundegesetz', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-SACHKUNDE', 'b0e1f1e5-0000-4000-8000-000000000001',
  0, 0, 0, 0, 0, 0, NULL, 'landeshundegesetz', 0, 'LANDESHUNDEGESETZ', 5, 0, 1, 0),
 -- 017 ZenvaLor Fahrtbereiche: topics found by their ids (Constants.FB1/FB2); group given here: ZENVALOR
 ('fcb30bff-2c67-4b78-8bdb-77634256b79f', 'Fahrtbereich 1: Binnen- und Küstengewässer.', 'Fahrtbereich 1', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-WASSERSPORT', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 60, 0, 3, 0, 75, 'Prüfung für Fahrtbereich 1.', 'fahrtbereich1', 0, 'ZENVALOR', 5, 0, 1, 0),
 ('52151d2f-58c4-4342-8a92-45a4aec04b94', 'Fahrtbereich 2: Küstennahe Gewässer.', 'Fahrtbereich 2', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-WASSERSPORT', 'b0e1f1e5-0000-4000-8000-000000000001',
  1, 60, 0, 3, 0, 75, 'Prüfung für Fahrtbereich 2.', 'fahrtbereich2', 0, 'ZENVALOR', 5, 0, 1, 0);

INSERT INTO Kapitel (obj_id, Bezeichnung, IsMitUnterkapiteln, IsProbekapitel, Nr, thema_id, IsPruefung, PruefungAnzFragen, PruefungKorrekt, IsPruefungOnly, IsAktiv) VALUES
 ('K-TIERSPUREN-HAARWILD', 'Haarwild', 0, 0, 1, 'T-TIERSPUREN', 0, 0, 0, 0, 1),
 ('K-JAGDSIGNALE-ALLG', 'Allgemeine Signale', 0, 0, 1, 'T-JAGDSIGNALE', 0, 0, 0, 0, 1),
 -- chapter ids the Amateurfunk extensions draw their exam parts from
 ('ba1f1983-144b-428d-b382-19b50b939a85', 'Technische Kenntnisse Klasse A', 0, 0, 1, 'T-AFU-A', 1, 51, 38, 0, 1),
 ('03c185c3-4646-4a21-8bc3-932aef5fd277', 'Betriebliche Kenntnisse', 0, 0, 2, 'T-AFU-A', 1, 34, 25, 0, 1),
 ('a52545b3-e004-4197-9dfa-e8e40529ffe9', 'Kenntnisse von Vorschriften', 0, 0, 3, 'T-AFU-A', 1, 34, 25, 0, 1),
 ('2d4f95de-ff9a-42bc-a662-00eaa7210c20', 'Technische Kenntnisse Klasse E', 0, 0, 1, 'T-AFU-E', 1, 34, 25, 0, 1),
 ('8de41395-3867-4d9f-9ea0-4482b63b5bf4', 'Betriebliche Kenntnisse', 0, 0, 2, 'T-AFU-E', 1, 34, 25, 0, 1),
 ('7b52a14f-67f2-40e6-8133-60c6e9dd4c99', 'Kenntnisse von Vorschriften', 0, 0, 3, 'T-AFU-E', 1, 34, 25, 0, 1),
 -- Bodensee: a chapter of both licences, one of the sailing licence only, Hochrhein
 ('ccea1ca0-ffcf-4b55-8cc3-97a83e4fb897', 'Allgemeine Fragen', 0, 0, 1, 'T-BODENSEE', 0, 0, 0, 0, 1),
 ('0c68a72b-1464-4b94-bc26-518a6f1fe040', 'Segeln', 0, 0, 2, 'T-BODENSEE', 0, 0, 0, 0, 1),
 ('2f7b41fe-de9b-43bb-9c4d-5a666d8a8539', 'Hochrhein', 0, 0, 3, 'T-BODENSEE', 0, 0, 0, 0, 1),
 ('K-KLASSE-B-GS', 'Grundstoff', 0, 0, 1, 'T-KLASSE-B', 0, 0, 0, 0, 1),
 ('K-KLASSE-B-ZS', 'Zusatzstoff Klasse B', 0, 0, 2, 'T-KLASSE-B', 0, 0, 0, 0, 1),
 -- Giftschein: the restricted expertise uses the first two, the full one all three
 ('95b33992-a060-4e3d-a38e-60987f985e50', 'Rechtsvorschriften', 0, 0, 1, 'T-GIFTSCHEIN', 0, 0, 0, 0, 1),
 ('343a4e0f-4028-4ec5-822e-3cc3c1a96817', 'Eigenschaften gefährlicher Stoffe', 0, 0, 2, 'T-GIFTSCHEIN', 0, 0, 0, 0, 1),
 ('f6ae16e9-d09e-4273-9c3a-dc59d282a58b', 'Schädlingsbekämpfung', 0, 0, 3, 'T-GIFTSCHEIN', 0, 0, 0, 0, 1),
 ('K-LHG-RECHT', 'Rechtliche Grundlagen', 0, 0, 1, 'T-LANDESHUNDEGESETZ', 0, 0, 0, 0, 1),
 ('K-LHG-HALTUNG', 'Hundehaltung', 0, 0, 2, 'T-LANDESHUNDEGESETZ', 0, 0, 0, 0, 1),
 ('K-LHG-VERHALTEN', 'Verhalten des Hundes', 0, 0, 3, 'T-LANDESHUNDEGESETZ', 0, 0, 0, 0, 1),
 -- ZenvaLor: base chapter plus the modules Motor and Segeln of each Fahrtbereich
 ('b11ed261-55ae-40bc-84f8-1908c2987569', 'Basisfragen', 0, 0, 1, 'fcb30bff-2c67-4b78-8bdb-77634256b79f', 0, 0, 0, 0, 1),
 ('f67f917d-e3b4-468a-817a-02be5b6f875b', 'Modul Motor', 0, 0, 2, 'fcb30bff-2c67-4b78-8bdb-77634256b79f', 0, 0, 0, 0, 1),
 ('5b60757d-e59d-4ffc-ba0b-39cd796f5797', 'Modul Segeln', 0, 0, 3, 'fcb30bff-2c67-4b78-8bdb-77634256b79f', 0, 0, 0, 0, 1),
 ('7d9e19e4-4e08-4e58-b91f-1a8c43ac56fa', 'Basisfragen', 0, 0, 1, '52151d2f-58c4-4342-8a92-45a4aec04b94', 0, 0, 0, 0, 1),
 ('d7bec71d-c6e7-41dc-adac-2be15442e4bd', 'Modul Motor', 0, 0, 2, '52151d2f-58c4-4342-8a92-45a4aec04b94', 0, 0, 0, 0, 1),
 ('8ca86311-462a-44ca-8a94-5da7e6e43a36', 'Modul Segeln', 0, 0, 3, '52151d2f-58c4-4342-8a92-45a4aec04b94', 0, 0, 0, 0, 1);

-- Multiple choice questions of the extension topics: (id, topic, chapter, Nr, text, right answer, two wrong answers, hint)
CREATE TEMP TABLE McFrage (obj_id, thema_id, kapitel_id, Nr, Fragentext, Richtig, Falsch1, Falsch2, Hinweis);
INSERT INTO McFrage VALUES
 ('F-TIER-1', 'T-TIERSPUREN', 'K-TIERSPUREN-HAARWILD', 1, 'Von welchem Tier stammt diese Spur?', 'Rotfuchs #Vulpes vulpes#', 'Dachs', 'Hauskatze', '<p>Das <b>Trittsiegel</b> des Fuchses ist länglich oval, die Ballen stehen eng zusammen.</p>'),
 ('F-TIER-2', 'T-TIERSPUREN', 'K-TIERSPUREN-HAARWILD', 2, 'Von welchem Tier stammt diese Spur?', 'Rothirsch #Cervus elaphus#', 'Reh', 'Wildschwein', '<p>Die Schalen des Rothirsches sind deutlich größer als die des Rehs.</p>'),
 ('F-TIER-3', 'T-TIERSPUREN', 'K-TIERSPUREN-HAARWILD', 3, 'Von welchem Tier stammt diese Spur?', 'Feldhase #Lepus europaeus#', 'Wildkaninchen', 'Marder', '<p>Beim Hasen stehen die langen Hinterläufe vor den Vorderläufen.</p>'),
 ('F-TIER-4', 'T-TIERSPUREN', 'K-TIERSPUREN-HAARWILD', 4, 'Von welchem Tier stammt diese Spur?', 'Wildschwein #Sus scrofa#', 'Rothirsch', 'Damhirsch', '<p>Beim Wildschwein drücken sich die Afterklauen deutlich ab.</p>'),
 ('F-SIG-1', 'T-JAGDSIGNALE', 'K-JAGDSIGNALE-ALLG', 1, 'Welches Signal ist das?', 'Begrüßung', 'Aufbruch zur Jagd', 'Hahn in Ruh', '<p>Die <b>Begrüßung</b> eröffnet jede Gesellschaftsjagd.</p>'),
 ('F-SIG-2', 'T-JAGDSIGNALE', 'K-JAGDSIGNALE-ALLG', 2, 'Welches Signal ist das?', 'Aufbruch zur Jagd', 'Begrüßung', 'Sammeln der Jäger', NULL),
 ('F-SIG-3', 'T-JAGDSIGNALE', 'K-JAGDSIGNALE-ALLG', 3, 'Welches Signal ist das?', 'Hahn in Ruh', 'Jagd vorbei', 'Begrüßung', NULL),
 ('F-SIG-4', 'T-JAGDSIGNALE', 'K-JAGDSIGNALE-ALLG', 4, 'Welches Signal ist das?', 'Jagd vorbei', 'Hahn in Ruh', 'Aufbruch zur Jagd', NULL),
 ('F-AFUA-1', 'T-AFU-A', 'ba1f1983-144b-428d-b382-19b50b939a85', 1, 'Welche Einheit hat die elektrische Kapazität?', 'Farad', 'Henry', 'Ohm', NULL),
 ('F-AFUA-2', 'T-AFU-A', 'ba1f1983-144b-428d-b382-19b50b939a85', 2, 'Ein Widerstand von 100 Ω liegt an 10 V. Welcher Strom fließt?', '0,1 A', '1 A', '10 mA', 'I = U / R'),
 ('F-AFUA-3', 'T-AFU-A', '03c185c3-4646-4a21-8bc3-932aef5fd277', 3, 'Was bedeutet die Abkürzung QRZ?', 'Wer ruft mich?', 'Ich werde gestört.', 'Ich höre Sie gut.', NULL),
 ('F-AFUA-4', 'T-AFU-A', 'a52545b3-e004-4197-9dfa-e8e40529ffe9', 4, 'Welche Behörde teilt in Deutschland Amateurfunk-Rufzeichen zu?', 'Die Bundesnetzagentur', 'Das Kraftfahrt-Bundesamt', 'Das Bundesamt für Seeschifffahrt', NULL),
 ('F-AFUE-1', 'T-AFU-E', '2d4f95de-ff9a-42bc-a662-00eaa7210c20', 1, 'Welche Einheit hat die elektrische Spannung?', 'Volt', 'Ampere', 'Watt', NULL),
 ('F-AFUE-2', 'T-AFU-E', '8de41395-3867-4d9f-9ea0-4482b63b5bf4', 2, 'Was bedeutet die Abkürzung QTH?', 'Standort', 'Uhrzeit', 'Frequenz', NULL),
 ('F-AFUE-3', 'T-AFU-E', '7b52a14f-67f2-40e6-8133-60c6e9dd4c99', 3, 'Wer darf eine Amateurfunkstelle betreiben?', 'Inhaber eines Amateurfunkzeugnisses mit zugeteiltem Rufzeichen', 'Jeder ab 16 Jahren', 'Nur Vereine', NULL),
 ('F-BOD-1', 'T-BODENSEE', 'ccea1ca0-ffcf-4b55-8cc3-97a83e4fb897', 1, 'Welches Zeichen zeigt ein Fahrzeug mit Vorrang bei Nacht?', 'Ein gelbes Funkellicht', 'Ein grünes Dauerlicht', 'Ein weißes Blinklicht', NULL),
 ('F-BOD-2', 'T-BODENSEE', 'ccea1ca0-ffcf-4b55-8cc3-97a83e4fb897', 2, 'Was bedeutet Sturmwarnung auf dem Bodensee?', 'Orangefarbene Leuchten blinken etwa 90-mal in der Minute', 'Ein Signalhorn ertönt dreimal', 'Rote Flaggen werden gesetzt', NULL),
 ('F-BOD-3', 'T-BODENSEE', '0c68a72b-1464-4b94-bc26-518a6f1fe040', 3, 'Welches Segelfahrzeug muss ausweichen, wenn der Wind auf verschiedenen Seiten einfällt?', 'Das Fahrzeug mit Wind von Backbord', 'Das Fahrzeug mit Wind von Steuerbord', 'Das kleinere Fahrzeug', NULL),
 ('F-BOD-4', 'T-BODENSEE', '2f7b41fe-de9b-43bb-9c4d-5a666d8a8539', 4, 'Was ist auf dem Hochrhein bei der Talfahrt besonders zu beachten?', 'Die starke Strömung verlängert den Bremsweg', 'Es gilt kein Überholverbot', 'Segeln ist überall erlaubt', NULL),
 ('F-GIFT-1', 'T-GIFTSCHEIN', '95b33992-a060-4e3d-a38e-60987f985e50', 1, 'Welche Verordnung regelt die Abgabe bestimmter gefährlicher Stoffe?', 'Die Chemikalien-Verbotsverordnung', 'Die Straßenverkehrs-Ordnung', 'Die Trinkwasserverordnung', NULL),
 ('F-GIFT-2', 'T-GIFTSCHEIN', '343a4e0f-4028-4ec5-822e-3cc3c1a96817', 2, 'Was bedeutet das Gefahrenpiktogramm mit dem Totenkopf?', 'Akute Toxizität', 'Entzündbar', 'Umweltgefährlich', NULL),
 ('F-GIFT-3', 'T-GIFTSCHEIN', 'f6ae16e9-d09e-4273-9c3a-dc59d282a58b', 3, 'Wie werden Köder gegen Ratten ausgelegt?', 'In verschlossenen Köderboxen', 'Offen auf dem Boden', 'In Lebensmittelverpackungen', NULL),
 ('F-LHG-1', 'T-LANDESHUNDEGESETZ', 'K-LHG-RECHT', 1, 'Wozu dient das Landeshundegesetz?', 'Zum Schutz vor Gefahren durch Hunde', 'Zur Regelung der Hundesteuer', 'Zur Zucht von Rassehunden', NULL),
 ('F-LHG-2', 'T-LANDESHUNDEGESETZ', 'K-LHG-RECHT', 2, 'Ab welcher Größe gilt ein Hund nach vielen Landeshundegesetzen als groß?', 'Ab 40 cm Schulterhöhe oder 20 kg', 'Ab 20 cm Schulterhöhe', 'Ab 60 kg Gewicht', NULL),
 ('F-LHG-3', 'T-LANDESHUNDEGESETZ', 'K-LHG-HALTUNG', 3, 'Wie oft braucht ein erwachsener Hund Auslauf?', 'Mehrmals täglich', 'Einmal in der Woche', 'Nur bei gutem Wetter', NULL),
 ('F-LHG-4', 'T-LANDESHUNDEGESETZ', 'K-LHG-VERHALTEN', 4, 'Was zeigt ein Hund, der den Schwanz einklemmt?', 'Unsicherheit oder Angst', 'Freude', 'Jagdlust', NULL),
 ('F-FB1-1', 'fcb30bff-2c67-4b78-8bdb-77634256b79f', 'b11ed261-55ae-40bc-84f8-1908c2987569', 1, 'Welche Seite eines Schiffes ist Backbord?', 'Die linke Seite in Fahrtrichtung', 'Die rechte Seite in Fahrtrichtung', 'Das Heck', NULL),
 ('F-FB1-2', 'fcb30bff-2c67-4b78-8bdb-77634256b79f', 'f67f917d-e3b4-468a-817a-02be5b6f875b', 2, 'Was ist vor dem Starten des Motors zu prüfen?', 'Ob niemand im Bereich der Schraube ist', 'Ob die Segel gesetzt sind', 'Ob der Anker gefallen ist', NULL),
 ('F-FB1-3', 'fcb30bff-2c67-4b78-8bdb-77634256b79f', '5b60757d-e59d-4ffc-ba0b-39cd796f5797', 3, 'Was ist eine Wende?', 'Ein Kurswechsel mit dem Bug durch den Wind', 'Ein Kurswechsel mit dem Heck durch den Wind', 'Das Einholen der Segel', NULL),
 ('F-FB2-1', '52151d2f-58c4-4342-8a92-45a4aec04b94', '7d9e19e4-4e08-4e58-b91f-1a8c43ac56fa', 1, 'Was zeigt eine rote Tonne bei der Einfahrt in einen Hafen an?', 'Die Backbordseite des Fahrwassers', 'Die Steuerbordseite des Fahrwassers', 'Eine Untiefe in der Mitte', NULL),
 ('F-FB2-2', '52151d2f-58c4-4342-8a92-45a4aec04b94', 'd7bec71d-c6e7-41dc-adac-2be15442e4bd', 2, 'Wann ist Treibstoff nachzufüllen?', 'Bei abgestelltem Motor', 'Bei laufendem Motor', 'Während der Fahrt', NULL),
 ('F-FB2-3', '52151d2f-58c4-4342-8a92-45a4aec04b94', '8ca86311-462a-44ca-8a94-5da7e6e43a36', 3, 'Was bedeutet „anluven“?', 'Den Bug näher an den Wind drehen', 'Den Bug vom Wind wegdrehen', 'Die Segel bergen', NULL);

INSERT INTO Frage (obj_id, Fragentext, IsMultipleChoice, Nr, thema_id, kapitel_id, hinweis, punkte, IsGrundstoff, IsMultipleChoiceExt, MultipleChoiceExtAnz, Fragentyp, FrageAktualisiertAm)
 SELECT obj_id, Fragentext, 1, Nr, thema_id, kapitel_id, Hinweis, 0, 0, 0, 0, 1, 1704067200 FROM McFrage;
INSERT INTO Antwort (obj_id, Antworttext, IsKorrekt, Nr, frage_id, Zuordnung)
 SELECT obj_id || '-1', Richtig, 1, 1, obj_id, 0 FROM McFrage
 UNION ALL SELECT obj_id || '-2', Falsch1, 0, 2, obj_id, 0 FROM McFrage
 UNION ALL SELECT obj_id || '-3', Falsch2, 0, 3, obj_id, 0 FROM McFrage;
-- the animal tracks are shown as pictures of the question
INSERT INTO Bild (obj_id, ContentType, Daten, Filename, frage_id)
 SELECT 'B-' || obj_id, 'image/png', (SELECT Daten FROM Pixel), 'spur.png', obj_id FROM McFrage WHERE thema_id = 'T-TIERSPUREN';
-- #name# in an answer is a picture of that answer (FrageDetailView shows it in place of the marker)
INSERT INTO Bild (obj_id, ContentType, Daten, Filename, antwort_id)
 SELECT 'B-' || obj_id || '-1', 'image/png', (SELECT Daten FROM Pixel), rtrim(substr(Richtig, instr(Richtig, '#') + 1), '#'), obj_id || '-1' FROM McFrage WHERE Richtig LIKE '%#%#';
-- the hunting horn signals are sounds of the question (an empty 8 kHz WAV each)
INSERT INTO Datei (obj_id, ContentType, Daten, Filename, frage_id)
 SELECT 'D-' || obj_id, 'audio/wav', X'524946462400000057415645666D74201000000001000100401F0000401F0000010008006461746100000000', 'signal.wav', obj_id FROM McFrage WHERE thema_id = 'T-JAGDSIGNALE';

-- Führerschein Klasse B: the exam draws chapter by chapter to fixed point totals (014
-- PruefungsModusHandler): Grundstoff 1.1. 8 questions (4 with picture) = 32, 1.2. 6 (1) = 21,
-- 1.3. 3 (2) = 15, 1.4. 2 (1) = 6, 1.5. 1 = 3, Zusatzstoff 2. 10 questions = 33 points, plus two video
-- questions that stand in for questions of equal points. (OrgId prefix, count, pictures, points of each)
CREATE TEMP TABLE FsKapitel (Prefix, Anzahl, MitBild, Punkte, kapitel_id, IsGrundstoff, Thema);
INSERT INTO FsKapitel VALUES
 ('1.1.', 8, 4, '4,4,4,4,4,4,4,4', 'K-KLASSE-B-GS', 1, 'Gefahrenlehre'),
 ('1.2.', 6, 1, '3,4,3,4,3,4', 'K-KLASSE-B-GS', 1, 'Verhalten im Straßenverkehr'),
 ('1.3.', 3, 2, '5,5,5', 'K-KLASSE-B-GS', 1, 'Vorfahrt und Vorrang'),
 ('1.4.', 2, 1, '3,3', 'K-KLASSE-B-GS', 1, 'Verkehrszeichen'),
 ('1.5.', 1, 0, '3', 'K-KLASSE-B-GS', 1, 'Umweltschutz'),
 ('2.', 10, 0, '3,3,3,3,3,3,3,4,4,4', 'K-KLASSE-B-ZS', 0, 'Technik und Fahrphysik');
CREATE TEMP TABLE FsFrage AS
 WITH RECURSIVE n(Prefix, i) AS (SELECT Prefix, 1 FROM FsKapitel UNION ALL SELECT n.Prefix, i + 1 FROM n JOIN FsKapitel k ON k.Prefix = n.Prefix WHERE i < k.Anzahl)
 SELECT 'F-FS-' || k.Prefix || printf('%02d', n.i) AS obj_id, k.Prefix || printf('%02d', n.i) AS OrgId, k.kapitel_id, k.IsGrundstoff,
        CAST(substr(',' || k.Punkte || ',', 2 * n.i, 1) AS INTEGER) AS Punkte, n.i <= k.MitBild AS MitBild, k.Thema, n.i AS i
 FROM n JOIN FsKapitel k ON k.Prefix = n.Prefix;
INSERT INTO FsFrage VALUES
 ('F-FS-1.1.V1', '1.1.V1', 'K-KLASSE-B-GS', 1, 4, 0, 'Gefahrenlehre', 1),
 ('F-FS-2.V1', '2.V1', 'K-KLASSE-B-ZS', 0, 3, 0, 'Technik und Fahrphysik', 2);
INSERT INTO Frage (obj_id, Fragentext, IsMultipleChoice, Nr, thema_id, kapitel_id, punkte, IsGrundstoff, IsMultipleChoiceExt, MultipleChoiceExtAnz, OrgId, Fragentyp, FrageAktualisiertAm)
 SELECT obj_id, Thema || ' (' || OrgId || '): ' ||
        CASE WHEN OrgId LIKE '%V%' THEN 'Worauf müssen Sie in dieser Situation im Video achten?'
             WHEN MitBild THEN 'Wie verhalten Sie sich in der abgebildeten Situation?'
             ELSE 'Was ist hier richtig?' END,
        1, ROW_NUMBER() OVER (ORDER BY OrgId), 'T-KLASSE-B', kapitel_id, Punkte, IsGrundstoff, 0, 0, OrgId, 1, 1704067200
 FROM FsFrage;
INSERT INTO Antwort (obj_id, Antworttext, IsKorrekt, Nr, frage_id, Zuordnung)
 SELECT obj_id || '-1', 'Vorausschauend fahren und bremsbereit sein', 1, 1, obj_id, 0 FROM FsFrage
 UNION ALL SELECT obj_id || '-2', 'Geschwindigkeit beibehalten und hupen', 0, 2, obj_id, 0 FROM FsFrage
 UNION ALL SELECT obj_id || '-3', 'Sofort überholen', 0, 3, obj_id, 0 FROM FsFrage;
INSERT INTO Bild (obj_id, ContentType, Daten, Filename, frage_id)
 SELECT 'B-' || obj_id, 'image/png', (SELECT Daten FROM Pixel), 'situation.png', obj_id FROM FsFrage WHERE MitBild;
INSERT INTO Video (obj_id, Name, Width, Height, frage_id)
 SELECT 'V-' || obj_id, 'situation.mp4', 640, 360, obj_id FROM FsFrage WHERE OrgId LIKE '%V%';


-- ---------------------------------------------------------------------------------------------
-- A free topic without chapters and without in-app id (LernenView lists its questions in
-- FragenLernenListView); no ads
-- ---------------------------------------------------------------------------------------------
INSERT INTO Thema (obj_id, Beschreibung, Bezeichnung, Copyright, LastUpdate, ProbeProzent, Gebiet_id, Mandant_id,
                   PruefungAktiv, PruefungDauer, PruefungKapitelweise, PruefungAnzFragen, PruefungKorrekt, PruefungKorrektProz, PruefungBeschreibung,
                   InAppId, AppKostenlos, GruppenKz, WerbungIntervall, PruefungAbLernstand, IsAvailable, BereitsMotiviert) VALUES
 ('T-FLAGGEN', 'Die Flaggen europäischer Länder erkennen.', 'Flaggen', '© Büffeln', '2024-01-01 00:00:00', 0, 'G-ALLGEMEIN', 'b0e1f1e5-0000-4000-8000-000000000001',
  0, 0, 0, 0, 0, 0, NULL, NULL, 1, NULL, 0, 0, 1, 0);
INSERT INTO Frage (obj_id, Fragentext, IsMultipleChoice, Nr, thema_id, punkte, IsGrundstoff, IsMultipleChoiceExt, MultipleChoiceExtAnz, OrgId, Fragentyp, FrageAktualisiertAm) VALUES
 ('F-FLAG-1', 'Welches Land hat eine Flagge in Schwarz, Rot und Gold?', 1, 1, 'T-FLAGGEN', 0, 0, 0, 0, 'FL-1', 1, 1704067200),
 ('F-FLAG-2', 'Welches Land hat ein weißes Kreuz auf rotem Grund?', 1, 2, 'T-FLAGGEN', 0, 0, 0, 0, 'FL-2', 1, 1704067200),
 ('F-FLAG-3', 'Welches Land hat eine Flagge in Grün, Weiß und Rot?', 1, 3, 'T-FLAGGEN', 0, 0, 0, 0, 'FL-3', 1, 1704067200);
INSERT INTO Antwort (obj_id, Antworttext, IsKorrekt, Nr, frage_id, Zuordnung) VALUES
 ('A-FLAG-1-1', 'Deutschland', 1, 1, 'F-FLAG-1', 0), ('A-FLAG-1-2', 'Belgien', 0, 2, 'F-FLAG-1', 0),
 ('A-FLAG-2-1', 'Dänemark', 1, 1, 'F-FLAG-2', 0), ('A-FLAG-2-2', 'Schweden', 0, 2, 'F-FLAG-2', 0),
 ('A-FLAG-3-1', 'Italien', 1, 1, 'F-FLAG-3', 0), ('A-FLAG-3-2', 'Irland', 0, 2, 'F-FLAG-3', 0);

COMMIT;
