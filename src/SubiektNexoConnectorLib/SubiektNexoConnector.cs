/*
 * Writes GoNet records into a Subiekt nexo company and looks them up there. The NexoBaza is opened
 * on first use from Konfimport.Sciezka, so Konfimport and Ekspkonf must be set before any call.
 * Export options come from Ekspkonf parameters through P. Each Dodaj maps a GoNet entity to a nexo
 * record and adds it (an invoice is only found). It then ends in Dodano, which hands back the nexo
 * id and code.
 */
using System.Xml.Serialization;
using GoNetCommon;
using GoNetCommon.Entities;
using SubiektNexo;

namespace SubiektNexoConnectorLib {
    // połączenie z Subiektem nexo - baza otwierana przy pierwszym użyciu
    public class SubiektNexoConnector : FKConnector {
        private NexoBaza baza;

        private NexoBaza Baza => baza ??= NexoBaza.Otworz(Konfimport.Sciezka);

        private string P(string nazwa, string domyslna = "") => Ekspkonf.GetParam(nazwa, domyslna);

        /// <summary>
        /// Lookups by symbol give -1 when nothing matches; lookups by id give null.
        /// </summary>
        public int GetIdKontrahenta(string symbol) => Baza.Podmioty.Find(p => p.Symbol == symbol)?.Id ?? -1;

        public string GetSymbolKontrahenta(int id) => Baza.Podmioty.Find(p => p.Id == id)?.Symbol;

        public int GetIdTowaru(string symbol) => Baza.Asortymenty.Find(a => a.Symbol == symbol)?.Id ?? -1;

        public string GetSymbolTowaru(int id) => Baza.Asortymenty.Find(a => a.Id == id)?.Symbol;

        public int GetIdFaktury(string numer) => Faktura(numer)?.Id ?? -1;

        private Dokument Faktura(string numer) => Baza.Dokumenty.Find(d => d.Typ == "FS" && d.Numer == numer);

        public bool IstniejeStawkaVat(string nazwa) => Baza.StawkiVat.Contains(nazwa);

        public bool IstniejeJednostkaMiary(string nazwa) => Jm(nazwa) != null;

        // jednostka miary nexo o symbolu nazwa, lub o synonimie nazwa gdy TOWARY_JM_SZUKAJ_WG_SYNONIMU = 1
        private JednostkaMiary Jm(string nazwa) =>
            Baza.JednostkiMiary.Find(j => j.Symbol == nazwa || P("TOWARY_JM_SZUKAJ_WG_SYNONIMU") == "1" && j.Synonim == nazwa);

        public bool Dodaj(Kontrahent k, ref int id, ref string kod, ref string info) {
            var p = new Podmiot { Symbol = k.Skrotnazwy, Nazwa = k.Nazwa, Nip = k.Nip, Ulica = k.Ulica, KodPocztowy = k.Kodpocztowy, Miejscowosc = k.Miasto };
            Baza.Dodaj(p);
            return Dodano("kontrahent", k, p, p.Symbol, ref id, ref kod);
        }

        public bool Dodaj(Towar t, ref int id, ref string kod, ref string info) {
            // The unit must resolve through Jm, otherwise reading .Symbol throws. The nexo symbol
            // is stored, not the GoNet unit name.
            var a = new Asortyment { Symbol = t.Skrotnazwy, Nazwa = t.Nazwa, Jm = Jm(t.Jednostka.Nazwa).Symbol, StawkaVat = t.VAT.Nazwa, Cena = t.Cena };
            Baza.Dodaj(a);
            return Dodano("towar", t, a, a.Symbol, ref id, ref kod);
        }

        // zamówienie jako ZD (kategoria z ZAMHEAD_ZZ_IDKATEGORII) lub ZK
        public bool Dodaj(Zamhead z, ref int id, ref string kod, ref string info) {
            if (!Baza.Magazyny.Contains(z.Magazyn.Infostring)) { info = $"brak magazynu '{z.Magazyn.Infostring}' w Subiekt Nexo!"; return false; }
            // ZAMHEAD_ZZ_IDKATEGORII is a comma list. With "5,7", an order of category 7 becomes
            // ZD and one of category 1 becomes ZK. An empty parameter never matches.
            var x = P("ZAMHEAD_ZZ_IDKATEGORII").Split(',').Contains(z.Idkategorii.ToString()) ? "ZD" : "ZK";
            // Oryginal shows the field named by its parameter, the order number by default;
            // Podtytul shows nothing unless configured. Uwagi holds one line, prefix plus value,
            // for each listed field switched on with ZAMHEAD_UWAGI_<field> = 1. Pozycje must be
            // loaded; each line's Opis is the field named by ZAMHEAD_POZYCJA_OPIS, Modyfikator by
            // default.
            var d = new Dokument {
                Typ = x, Podmiot = z.Kontrahent.Skrotnazwy, Odbiorca = z.Odbiorca?.Skrotnazwy, Magazyn = z.Magazyn.Infostring,
                Oryginal = Pole(z, "ZAMHEAD_NUMERZEWNETRZNY_" + x, "NUMERSTR"),
                Podtytul = Pole(z, "ZAMHEAD_PODTYTUL_" + x, ""),
                RealizujJako = x == "ZK" ? P("ZAMHEAD_REALIZUJJAKO_ZK") : "",
                Flaga = P("ZAMHEAD_FLAGAWLASNA_" + x),
                Rezerwacja = P("ZAMHEAD_REZERWUJ_STAN") == "1",
                Uwagi = string.Join("\n", new[] { "NUMERSTR", "NUMEROBCY", "UWAGI", "OPIS" }.Where(n => P("ZAMHEAD_UWAGI_" + n) == "1")
                    .Select(n => P("ZAMHEAD_UWAGI_" + n + "_PREFIX") + Wartosc(z, n))),
                Pozycje = z.Pozycje.Select(p => new Pozycja {
                    Symbol = p.Towar.Skrotnazwy, Ilosc = p.Ilosc, Jm = Jm(p.Jednostka.Nazwa).Symbol, Cena = p.Cena, StawkaVat = p.VAT.Nazwa,
                    Opis = Wartosc(p, P("ZAMHEAD_POZYCJA_OPIS", "MODYFIKATOR"))
                }).ToList()
            };
            Baza.Dodaj(d);
            return Dodano("zamhead", z, d, d.Numer, ref id, ref kod);
        }

        // faktura FS z nexo do pliku EKSPORT_KATALOG/numer.xml
        public bool Dodaj(Fakhead f, ref int id, ref string kod, ref string info) {
            // The invoice must exist in nexo as an FS, otherwise d.Numer throws. File.Create fails
            // if EKSPORT_KATALOG does not exist.
            var d = Faktura(f.Numer_str);
            Zapisz(d, Path.Combine(P("EKSPORT_KATALOG"), Plik(d.Numer) + ".xml"));
            return Dodano("fakhead", f, d, d.Numer, ref id, ref kod);
        }

        /// <summary>
        /// Copies the record's Id and the new code into the caller's refs, e.g. kod KOWALSKI for a
        /// contractor. With ZAPISZ_XML = 1 it also writes the input and the output under xml in the
        /// current directory, replacing any earlier files of the same name.
        /// </summary>
        private bool Dodano(string tabela, object we, Rekord wy, string nowykod, ref int id, ref string kod) {
            id = wy.Id;
            kod = nowykod;
            if (P("ZAPISZ_XML") == "1") {
                Directory.CreateDirectory("xml");
                Zapisz(we, Path.Combine("xml", Plik($"{tabela}_{kod}_we") + ".xml"));
                Zapisz(wy, Path.Combine("xml", Plik($"{tabela}_{kod}_wy") + ".xml"));
            }
            return true;
        }

        // pole wg nazwy z parametru (NUMERSTR = Numer_str) między _PREFIX i _SUFIX, puste gdy nie ma takiego pola
        private string Pole(object o, string nazwa, string domyslna) {
            var w = Wartosc(o, P(nazwa, domyslna));
            return w == null ? "" : P(nazwa + "_PREFIX") + w + P(nazwa + "_SUFIX");
        }

        /// <summary>
        /// Property names match with underscores and case ignored, so NUMERSTR finds Numer_str. No
        /// such property, or a null value, gives null.
        /// </summary>
        private static string Wartosc(object o, string pole) =>
            o.GetType().GetProperties().FirstOrDefault(p => p.Name.Replace("_", "").Equals(pole.Replace("_", ""), StringComparison.OrdinalIgnoreCase))?.GetValue(o)?.ToString();

        /// <summary>
        /// Each character not allowed in a file name becomes '_', so FS 1/2026 gives FS 1_2026.
        /// </summary>
        private static string Plik(string nazwa) =>
            string.Concat(nazwa.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));

        private static void Zapisz(object o, string plik) {
            using var s = File.Create(plik);
            new XmlSerializer(o.GetType()).Serialize(s, o);
        }
    }
}
