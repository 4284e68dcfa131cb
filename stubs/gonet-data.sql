-- Stand-in for GoNet CRM: the export configuration, records and queue that GoNet would have written (after gonet.sql).
insert into konfimport(idsystemout, serwer, sciezka, wersjazrodla) values (12, 'localhost', '/tmp/ewnexo/nexo.json', 1);
insert into ekspkonf(idsystemout, idkonfimport, serwer, login, wersjazrodla) values (12, 1, 'Firma Demo', 'Szef', 1);
insert into ekspkonfparam(idekspkonf, nazwa, wartosc) values
  (1, 'ZAPISZ_XML', '1'), (1, 'EKSPORT_KATALOG', '/tmp/ewnexo'), (1, 'TOWARY_JM_SZUKAJ_WG_SYNONIMU', '1'),
  (1, 'ZAMHEAD_DODAJ_KONTRAHENTA', '1'), (1, 'ZAMHEAD_DODAJ_TOWAR', '1'), (1, 'ZAMHEAD_REZERWUJ_STAN', '1'),
  (1, 'ZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX', 'GN '), (1, 'ZAMHEAD_PODTYTUL_ZK', 'NUMEROBCY'),
  (1, 'ZAMHEAD_REALIZUJJAKO_ZK', 'FS'), (1, 'ZAMHEAD_FLAGAWLASNA_ZK', 'Do realizacji'),
  (1, 'ZAMHEAD_NUMERZEWNETRZNY_ZD', 'NUMEROBCY'), (1, 'ZAMHEAD_NUMERZEWNETRZNY_ZD_SUFIX', '/D'), (1, 'ZAMHEAD_FLAGAWLASNA_ZD', 'Dostawa'),
  (1, 'ZAMHEAD_UWAGI_NUMERSTR', '1'), (1, 'ZAMHEAD_UWAGI_NUMERSTR_PREFIX', 'Nr GoNet: '), (1, 'ZAMHEAD_UWAGI_UWAGI', '1'),
  (1, 'ZAMHEAD_ZZ_IDKATEGORII', '5,7');
insert into jednostka(nazwa) values ('szt'), ('kg'), ('mb');
insert into vat(nazwa) values ('23'), ('8');
insert into magazyn(nazwa, infostring) values ('Główny', 'MAG');
insert into kontrahent(skrotnazwy, nazwa, nip, ulica, kodpocztowy, miasto) values
  ('KOWALSKI', 'Jan Kowalski Usługi Elektryczne', '5261040828', 'Polna 1', '00-001', 'Warszawa'),
  ('NOWAK', 'Nowak sp. z o.o.', '7740001454', 'Długa 5', '80-001', 'Gdańsk');
insert into towar(skrotnazwy, nazwa, idjednostka, idvat, cena) values
  ('KABEL', 'Kabel YDY 3x1,5', 1, 1, 4.50), ('TASMA', 'Taśma izolacyjna', 1, 1, 3.20);
insert into zamhead(numer_str, numerobcy, uwagi, opis, idkategorii, idkontrahent, idmagazyn) values
  ('ZAM/1/2026', 'PO-77', 'Dostawa do 15.12', 'Budowa Gdańsk', 1, 2, 1);
insert into zamdetail(idzamhead, lp, idtowar, idjednostka, idvat, ilosc, cena, modyfikator) values
  (1, 1, 1, 1, 1, 100, 4.50, 'biały'), (1, 2, 2, 1, 1, 5, 3.20, 'czarna');
insert into fakhead(numer_str, idtypu, idkorygowanej, idrodzaj) values ('FS 1/2026', 2, 0, 0);
insert into impeksp(idfakhead, idsystemout, wersjazrodla, idout) values (1, 12, 1, '1');
insert into ekspdetail(idekspkonf, tabela, idrekordu, kod, status) values
  (1, 'kontrahent', 1, 'KOWALSKI', 1), (1, 'towar', 1, 'KABEL', 1), (1, 'zamhead', 1, 'ZAM/1/2026', 1), (1, 'fakhead', 1, 'FS 1/2026', 1);
