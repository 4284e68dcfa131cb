/*
 * Runs whole export passes against PostgreSQL and a JSON nexo company, then checks queue rows,
 * impeksp mappings, nexo records and written files. The tests run one at a time, since they share
 * the database, the current directory and Environment.ExitCode. The constructor resets the schema
 * and points the configuration at a fresh temp folder. Uruchom runs extra SQL before each pass.
 */
using GoNetCommon.DB;
using GoNetCommon.Entities;
using SubiektNexo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EWSubiektNexo.Tests {
    // każdy test: świeża baza z gonet.sql i gonet-data.sql, nexo.json w katalogu tymczasowym, katalogu roboczym testu
    public class EksportTests {
        /// <summary>
        /// Five levels up from the build output, e.g.
        /// tests/EWSubiektNexo.Tests/bin/Debug/&lt;framework&gt;/, is the repository root.
        /// </summary>
        private static readonly string glowny = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../"));
        private readonly GoNetDB db = new(Environment.GetEnvironmentVariable("GONET_DB"));
        private readonly string katalog = Directory.CreateTempSubdirectory().FullName;

        public EksportTests() {
            File.Copy(glowny + "stubs/SubiektNexo/nexo.json", katalog + "/nexo.json");
            // The working directory is process-wide. Setting it here puts the xml dumps in the
            // temp folder and keeps the tests' relative paths pointing at this test's files.
            Directory.SetCurrentDirectory(katalog);
            // Dropping the schema also resets the ids. With four seeded queue rows, the first row
            // a test queues is ekspdetail 5.
            db.Execute("drop schema public cascade; create schema public;" + File.ReadAllText(glowny + "src/GoNetCommon/gonet.sql")
                + File.ReadAllText(glowny + "stubs/gonet-data.sql") + $"update konfimport set sciezka = '{katalog}/nexo.json';"
                + $"update ekspkonfparam set wartosc = '{katalog}' where nazwa = 'EKSPORT_KATALOG';");
        }

        private void Uruchom(string sql) {
            if (sql != "") db.Execute(sql);
            new EWSubiektNexoApp().Execute();
        }

        private static string Kolejka(string tabela, int idrekordu) =>
            $"insert into ekspdetail(idekspkonf, tabela, idrekordu, kod, status) values (1, '{tabela}', {idrekordu}, 'test', 1);";

        private Ekspdetail Wiersz(int id) => db.GetDbEntity<Ekspdetail>(id, 0);

        /// <summary>
        /// Reopened on each use, so it shows what the last pass wrote to the file.
        /// </summary>
        private NexoBaza Nexo => NexoBaza.Otworz(katalog + "/nexo.json");

        [Fact]
        public void PrzebiegZapisujeWynikKazdegoWiersza() {
            Uruchom("");
            var wiersze = db.GetDbEntities<Ekspdetail>("idekspkonf", 1, 0);
            // Every seeded row ends at status 2. The contractor and product report their symbol,
            // and the order reports the number nexo gave it. The invoice gets no code and no
            // external id, so only three impeksp mappings are checked.
            Assert.Equal([(2, "KOWALSKI"), (2, "KABEL"), (2, $"ZK 1/{DateTime.Now.Year}"), (2, "")], wiersze.Select(w => (w.Status, w.Exxkod)));
            Assert.Equal(["2", "1", "2"], new[] { "idkontrahent", "idtowar", "idzamhead" }.Select(k => db.GetDbEntities<Impeksp>(k, 1, 0).Single().Idout));
            // ponownie w kolejce: już są w nexo
            Uruchom(Kolejka("kontrahent", 1) + Kolejka("towar", 1));
            // The re-queued records get status 10, and nexo's counts are unchanged, so nothing was
            // added twice.
            Assert.Equal((10, 10), (Wiersz(5).Status, Wiersz(6).Status));
            Assert.Equal((3, 2), (Nexo.Podmioty.Count, Nexo.Asortymenty.Count));
        }

        [Fact]
        public void BladPrzebieguDajeKodWyjscia1() {
            Uruchom("delete from ekspkonf;");
            Assert.Equal(1, Environment.ExitCode);
            // ExitCode belongs to the whole process, so it is reset for the tests that follow.
            Environment.ExitCode = 0;
        }

        [Fact]
        public void KontrahentDodanyLubIstniejacy() {
            // The impeksp row maps contractor 3 to nexo id 1 for the run's system and version, so
            // the pass finds it instead of adding it.
            Uruchom("insert into kontrahent(skrotnazwy) values ('HURTOWNIA'); insert into impeksp(idkontrahent, idsystemout, wersjazrodla, idout) values (3, 12, 1, '1');"
                + Kolejka("kontrahent", 3));
            var p = Nexo.Podmioty.Single(x => x.Symbol == "KOWALSKI");
            Assert.Equal(("Jan Kowalski Usługi Elektryczne", "5261040828", "Polna 1", "00-001", "Warszawa"), (p.Nazwa, p.Nip, p.Ulica, p.KodPocztowy, p.Miejscowosc));
            Assert.True(File.Exists("xml/kontrahent_KOWALSKI_we.xml") && File.Exists("xml/kontrahent_KOWALSKI_wy.xml"));
            // znaleziony przez impeksp
            Assert.Equal((10, 1, "HURT"), (Wiersz(5).Status, Wiersz(5).Exxid, Wiersz(5).Exxkod));
        }

        [Fact]
        public void TowarPrzezSynonimLubOdrzucony() {
            // PRET uses unit 3 (mb) and KLEJ uses VAT 3, the 'np' just inserted, so both are
            // rejected. The seeded KABEL still goes in.
            Uruchom("insert into vat(nazwa) values ('np'); insert into towar(skrotnazwy, idjednostka, idvat) values ('PRET', 3, 1), ('KLEJ', 2, 3);"
                + Kolejka("towar", 3) + Kolejka("towar", 4));
            var a = Nexo.Asortymenty.Single(x => x.Symbol == "KABEL");
            Assert.Equal(("szt.", "23", 4.50m), (a.Jm, a.StawkaVat, a.Cena));
            Assert.StartsWith("nieprawidłowa jednostka miary 'mb' dla towaru 'PRET'", Wiersz(5).Statusinfo);
            Assert.StartsWith("nieprawidłowa stawka VAT 'np' dla towaru 'KLEJ'", Wiersz(6).Statusinfo);
            // bez szukania wg synonimu 'szt' nie jest jednostką nexo
            Uruchom("update ekspkonfparam set wartosc = '0' where nazwa = 'TOWARY_JM_SZUKAJ_WG_SYNONIMU';" + Kolejka("towar", 2));
            Assert.StartsWith("nieprawidłowa jednostka miary 'szt' dla towaru 'TASMA'", Wiersz(7).Statusinfo);
        }

        [Fact]
        public void ZamowienieJakoZKLubZD() {
            // ZAM/2 has category 7 and goes in as a ZD. ZAM/3 uses the warehouse OBC, which nexo
            // lacks, so its queue row 6 gets status 3.
            Uruchom("insert into magazyn(nazwa, infostring) values ('Obcy', 'OBC');"
                + "insert into zamhead(numer_str, numerobcy, idkategorii, idkontrahent, idodbiorca, idmagazyn) values ('ZAM/2', 'PO-78', 7, 1, 2, 1), ('ZAM/3', 'PO-79', 1, 1, null, 2);"
                + "insert into zamdetail(idzamhead, lp, idtowar, idjednostka, idvat, ilosc, cena) values (2, 1, 1, 1, 1, 1, 4.5), (3, 1, 1, 1, 1, 1, 4.5);"
                + Kolejka("zamhead", 2) + Kolejka("zamhead", 3));
            var zk = Nexo.Dokumenty.Single(d => d.Typ == "ZK");
            Assert.Equal(("NOWAK", "MAG", "GN ZAM/1/2026", "PO-77", "FS", "Do realizacji", "Nr GoNet: ZAM/1/2026\nDostawa do 15.12", true),
                (zk.Podmiot, zk.Magazyn, zk.Oryginal, zk.Podtytul, zk.RealizujJako, zk.Flaga, zk.Uwagi, zk.Rezerwacja));
            Assert.Equal(["KABEL szt. 100 biały", "TASMA szt. 5 czarna"], zk.Pozycje.Select(p => $"{p.Symbol} {p.Jm} {p.Ilosc} {p.Opis}"));
            Assert.Contains(Nexo.Podmioty, p => p.Symbol == "NOWAK" && p.Nazwa == "Nowak sp. z o.o.");
            var zd = Nexo.Dokumenty.Single(d => d.Typ == "ZD");
            // ZD numbers count per type, so the first ZD is ZD 1 even though a ZK exists.
            // RealizujJako stays empty because it is filled only for ZK.
            Assert.Equal(($"ZD 1/{DateTime.Now.Year}", "KOWALSKI", "NOWAK", "PO-78/D", "", "", "Dostawa"), (zd.Numer, zd.Podmiot, zd.Odbiorca, zd.Oryginal, zd.Podtytul, zd.RealizujJako, zd.Flaga));
            Assert.Equal((3, "brak magazynu 'OBC' w Subiekt Nexo!"), (Wiersz(6).Status, Wiersz(6).Statusinfo));
        }

        [Fact]
        public void ZamowienieOdrzuconeBezTowaruWNexo() {
            // With ZAMHEAD_DODAJ_TOWAR off, the seeded order (queue row 3) is refused because
            // TASMA is not in nexo.
            Uruchom("update ekspkonfparam set wartosc = '0' where nazwa = 'ZAMHEAD_DODAJ_TOWAR';");
            Assert.Equal((3, "Towar o kodzie 'TASMA' nie istnieje (dodaj towar aby wyeksportować ofertę / zamówienie)!"), (Wiersz(3).Status, Wiersz(3).Statusinfo));
            Assert.DoesNotContain(Nexo.Dokumenty, d => d.Typ == "ZK");
        }

        [Fact]
        public void FakturaZapisanaLubOdrzucona() {
            // Invoice 2 is a correction, invoice 3 maps to nexo id 5, and invoice 4's number is
            // not in nexo. Each gives its own rejection below.
            Uruchom("insert into fakhead(numer_str, idtypu, idkorygowanej, idrodzaj) values ('FS 1/2026', 2, 1, 0), ('FS 1/2026', 2, 0, 0), ('FS 9/2026', 2, 0, 0);"
                + "insert into impeksp(idfakhead, idsystemout, wersjazrodla, idout) values (3, 12, 1, '5');" + Kolejka("fakhead", 2) + Kolejka("fakhead", 3) + Kolejka("fakhead", 4));
            Assert.Contains("<Opis>Montaż instalacji</Opis>", File.ReadAllText(katalog + "/FS 1_2026.xml"));
            // brak katalogu
            Uruchom("update ekspkonfparam set wartosc = '/brak' where nazwa = 'EKSPORT_KATALOG';" + Kolejka("fakhead", 1));
            // Rows 4 to 8 are the seeded invoice, the three rejections, and the seeded invoice
            // queued again with a missing export folder.
            Assert.Equal([(2, ""), (3, "pobieranie możliwe jest tylko dla faktur (nie dla korekt)!"), (3, "id faktury w GoNet różni się od id faktury w systemie zewnętrznym!"),
                (3, "nie znaleziono dokumentu FS 9/2026 w systemie FK!"), (3, "katalog \"/brak\" nie istnieje")], new[] { 4, 5, 6, 7, 8 }.Select(i => (Wiersz(i).Status, Wiersz(i).Statusinfo)));
        }
    }
}
