-- GoNet CRM: the tables that the export reads and writes
create table konfimport(id serial primary key, idsystemout int, serwer text, sciezka text, wersjazrodla int);
create table ekspkonf(id serial primary key, idsystemout int, idkonfimport int, serwer text, login text, wersjazrodla int);
create table ekspkonfparam(id serial primary key, idekspkonf int, nazwa text, wartosc text);
create table ekspdetail(id serial primary key, idekspkonf int, tabela text, idrekordu int, kod text, status int, statusinfo text, exxid int, exxkod text);
create table impeksp(id serial primary key, idkontrahent int, idtowar int, idzamhead int, idfakhead int, idsystemout int, wersjazrodla int, idout text);
create table kontrahent(id serial primary key, skrotnazwy text, nazwa text, nip text, ulica text, kodpocztowy text, miasto text);
create table jednostka(id serial primary key, nazwa text);
create table vat(id serial primary key, nazwa text);
create table magazyn(id serial primary key, nazwa text, infostring text);
create table towar(id serial primary key, skrotnazwy text, nazwa text, idjednostka int, idvat int, cena numeric);
create table zamhead(id serial primary key, numer_str text, numerobcy text, uwagi text, opis text, idkategorii int, idkontrahent int, idodbiorca int, idmagazyn int);
create table zamdetail(id serial primary key, idzamhead int, lp int, idtowar int, idjednostka int, idvat int, ilosc numeric, cena numeric, modyfikator text);
create table fakhead(id serial primary key, numer_str text, idtypu int, idkorygowanej int, idrodzaj int);
