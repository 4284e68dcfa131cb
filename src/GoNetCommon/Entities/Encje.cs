/*
 * Plain classes that GoNetDB fills by reflection. Each class is a table and each scalar property a
 * column. A class-typed property follows an id<property> foreign key, and an array property
 * gathers child rows that point back through id<class>. Ekspkonf.GetParam reads a loaded
 * configuration parameter. Fakhead.IdOut finds the external id stored in impeksp for one system
 * and source version.
 */
namespace GoNetCommon.Entities {
    public class Konfimport {
        public string Serwer { get; set; }
        public string Sciezka { get; set; }
        public int Wersjazrodla { get; set; }
    }

    public class Ekspkonf {
        public int Id { get; set; }
        public string Serwer { get; set; }
        public string Login { get; set; }
        public int Wersjazrodla { get; set; }
        public Konfimport Konfimport { get; set; }
        /// <summary>
        /// Filled from the ekspkonfparam rows whose idekspkonf is this Id, and only when the load
        /// depth is 1 or more.
        /// </summary>
        public Ekspkonfparam[] Parametry { get; set; }

        /// <summary>
        /// The first parameter with exactly that name wins. The default comes back when Parametry
        /// was not loaded, no name matches, or the matching value is null.
        /// </summary>
        public string GetParam(string nazwa, string domyslna) =>
            Parametry?.FirstOrDefault(p => p.Nazwa == nazwa)?.Wartosc ?? domyslna;
    }

    public class Ekspkonfparam {
        public string Nazwa { get; set; }
        public string Wartosc { get; set; }
    }

    public class Ekspdetail {
        public int Id { get; set; }
        public string Tabela { get; set; }
        public int Idrekordu { get; set; }
        public string Kod { get; set; }
        public int Status { get; set; }
        public string Statusinfo { get; set; }
        public int Exxid { get; set; }
        public string Exxkod { get; set; }
    }

    public class Impeksp {
        public int Idsystemout { get; set; }
        public int Wersjazrodla { get; set; }
        public string Idout { get; set; }
    }

    public class Kontrahent {
        public int Id { get; set; }
        public string Skrotnazwy { get; set; }
        public string Nazwa { get; set; }
        public string Nip { get; set; }
        public string Ulica { get; set; }
        public string Kodpocztowy { get; set; }
        public string Miasto { get; set; }
        public Impeksp[] Impeksp { get; set; }
    }

    public class Jednostka {
        public string Nazwa { get; set; }
    }

    public class VAT {
        public string Nazwa { get; set; }
    }

    public class Magazyn {
        public string Infostring { get; set; }
    }

    public class Towar {
        public int Id { get; set; }
        public string Skrotnazwy { get; set; }
        public string Nazwa { get; set; }
        public decimal Cena { get; set; }
        public Jednostka Jednostka { get; set; }
        public VAT VAT { get; set; }
        public Impeksp[] Impeksp { get; set; }
    }

    public class Zamhead {
        public int Id { get; set; }
        public string Numer_str { get; set; }
        public string Numerobcy { get; set; }
        public string Uwagi { get; set; }
        public string Opis { get; set; }
        public int Idkategorii { get; set; }
        public Kontrahent Kontrahent { get; set; }
        /// <summary>
        /// Read from the same kontrahent table as Kontrahent, but through the idodbiorca column.
        /// </summary>
        public Kontrahent Odbiorca { get; set; }
        public Magazyn Magazyn { get; set; }
        /// <summary>
        /// The zamdetail rows whose idzamhead is this Id.
        /// </summary>
        public Zamdetail[] Pozycje { get; set; }
    }

    public class Zamdetail {
        public int Lp { get; set; }
        public decimal Ilosc { get; set; }
        public decimal Cena { get; set; }
        public string Modyfikator { get; set; }
        public Towar Towar { get; set; }
        public Jednostka Jednostka { get; set; }
        public VAT VAT { get; set; }
    }

    public class Fakhead {
        public int Id { get; set; }
        public string Numer_str { get; set; }
        public int Idtypu { get; set; }
        public int Idkorygowanej { get; set; }
        public int Idrodzaj { get; set; }
        public Impeksp[] Impeksp { get; set; }

        /// <summary>
        /// Both the system and the source version must match. Any of these gives -1: no loaded
        /// Impeksp, no matching row, or an Idout that is not an integer. So "12" gives 12, but ""
        /// gives -1.
        /// </summary>
        public int IdOut(int idsystemout, int wersjazrodla) =>
            Impeksp?.FirstOrDefault(i => i.Idsystemout == idsystemout && i.Wersjazrodla == wersjazrodla)?.Idout.ToIntDef(-1) ?? -1;
    }
}
