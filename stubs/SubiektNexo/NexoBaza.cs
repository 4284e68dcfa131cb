// Stand-in for InsERT Subiekt nexo (a Windows ERP whose SDK no registry serves): a company kept in a JSON file,
// with only what SubiektNexoConnector uses of it.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SubiektNexo {
    public class Rekord {
        public int Id { get; set; }
    }

    public class Podmiot : Rekord {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string Nip { get; set; }
        public string Ulica { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
    }

    public class Asortyment : Rekord {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string Jm { get; set; }
        public string StawkaVat { get; set; }
        public decimal Cena { get; set; }
    }

    public class JednostkaMiary {
        public string Symbol { get; set; }
        public string Synonim { get; set; }
    }

    public class Pozycja {
        public string Symbol { get; set; }
        public decimal Ilosc { get; set; }
        public string Jm { get; set; }
        public decimal Cena { get; set; }
        public string StawkaVat { get; set; }
        public string Opis { get; set; }
    }

    public class Dokument : Rekord {
        public string Typ { get; set; }
        public string Numer { get; set; }
        public string Podmiot { get; set; }
        public string Odbiorca { get; set; }
        public string Magazyn { get; set; }
        public string Oryginal { get; set; }
        public string Podtytul { get; set; }
        public string RealizujJako { get; set; }
        public string Flaga { get; set; }
        public string Uwagi { get; set; }
        public bool Rezerwacja { get; set; }
        public List<Pozycja> Pozycje { get; set; }
    }

    public class NexoBaza {
        private static readonly JsonSerializerOptions opcje = new() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private string plik;

        public List<Podmiot> Podmioty { get; set; } = [];
        public List<Asortyment> Asortymenty { get; set; } = [];
        public List<JednostkaMiary> JednostkiMiary { get; set; } = [];
        public List<string> StawkiVat { get; set; } = [];
        public List<string> Magazyny { get; set; } = [];
        public List<Dokument> Dokumenty { get; set; } = [];

        public static NexoBaza Otworz(string plik) {
            var b = JsonSerializer.Deserialize<NexoBaza>(File.ReadAllText(plik));
            b.plik = plik;
            return b;
        }

        public void Dodaj(Podmiot p) { Dodaj(Podmioty, p); }

        public void Dodaj(Asortyment a) { Dodaj(Asortymenty, a); }

        public void Dodaj(Dokument d) {
            d.Numer = $"{d.Typ} {Dokumenty.Count(x => x.Typ == d.Typ) + 1}/{DateTime.Now.Year}";
            Dodaj(Dokumenty, d);
        }

        private void Dodaj<T>(List<T> lista, T r) where T : Rekord {
            r.Id = lista.Select(x => x.Id).DefaultIfEmpty().Max() + 1;
            lista.Add(r);
            File.WriteAllText(plik, JsonSerializer.Serialize(this, opcje));
        }
    }
}
