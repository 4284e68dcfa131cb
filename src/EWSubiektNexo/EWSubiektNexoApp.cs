/*
 * Connects the GoNet export framework to Subiekt Nexo through a SubiektNexoConnector, which
 * OnGetFKConnector builds and Nexo reaches by a cast. Contractors and goods follow one path: load
 * the entity from DB, validate it with its Sprawdz method, look it up with its Istnieje method,
 * and only then ask Nexo.Dodaj to add it. That path returns 3 on failure, 10 when the record
 * already exists and 2 when it was added. Order export first resolves or auto-adds its contractor,
 * recipient and goods, so that their Skrotnazwy hold Nexo symbols before the order is sent.
 * Invoices are validated against an existing Nexo document and then passed to Nexo.Dodaj.
 */
using GoNetCommon;
using GoNetCommon.DB;
using GoNetCommon.Entities;
using GoNetEksport;
using SubiektNexoConnectorLib;

namespace EWSubiektNexo {
    public class EWSubiektNexoApp : GoNetEksportApp {

        /// <summary>
        /// Casts the shared FK connector, so the cast throws InvalidCastException if FK holds
        /// anything other than a SubiektNexoConnector, such as the one OnGetFKConnector creates.
        /// </summary>
        public SubiektNexoConnector Nexo { get { return (SubiektNexoConnector)FK; } }

        #region system wtyczki

        /// <summary>
        /// systemout - nazwa
        /// </summary>
        public override string SystemOut { get { return "Subiekt Nexo"; } }

        /// <summary>
        /// systemout - id
        /// </summary>
        public override int IdSystemOut { get { return 12; } }
        #endregion

        /// <summary>
        /// loguje konfigurację eksportu
        /// </summary>
        public override void OnLogEkspkonf() {
            // A flag shows TAK only when its parameter equals exactly "1"; a missing parameter
            // falls back to "" and shows NIE. Text parameters show their default when unset, for
            // example NUMERSTR for the Oryginał fields.
            try {
                L?.Info($" - baza danych {SystemOut}: {Konfimport.Serwer}:{Konfimport.Sciezka}");
                L?.Info(" - nazwa podmiotu: " + Ekspkonf.Serwer);
                L?.Info(" - login do aplikacji: " + Ekspkonf.Login);
                L?.Info(" - zapisz pliki wejsciowe i wyjściowe w podkatalogu xml\\: " + (Ekspkonf.GetParam("ZAPISZ_XML", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug(" - Zamówienia:");
                L?.Debug("  - ignoruj stan zamówienia: " + (Ekspkonf.GetParam("ZAMHEAD_IGNORUJ_STAN_GONET", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - dodaj kontrahenta: " + (Ekspkonf.GetParam("ZAMHEAD_DODAJ_KONTRAHENTA", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - dodaj towar: " + (Ekspkonf.GetParam("ZAMHEAD_DODAJ_TOWAR", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - szukaj jednostki miary wg synonimu: " + (Ekspkonf.GetParam("TOWARY_JM_SZUKAJ_WG_SYNONIMU", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - rezerwacja stanów magazynowych: " + (Ekspkonf.GetParam("ZAMHEAD_REZERWUJ_STAN", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - pole Oryginał (ZK) - zawartość: " + Ekspkonf.GetParam("ZAMHEAD_NUMERZEWNETRZNY_ZK", "NUMERSTR"));
                L?.Debug("  - pole Oryginał (ZK) - prefiks: " + Ekspkonf.GetParam("ZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX", ""));
                L?.Debug("  - pole Oryginał (ZK) - sufiks: " + Ekspkonf.GetParam("ZAMHEAD_NUMERZEWNETRZNY_ZK_SUFIX", ""));
                L?.Debug("  - pole Podtytuł (ZK) - zawartość: " + Ekspkonf.GetParam("ZAMHEAD_PODTYTUL_ZK", ""));
                L?.Debug("  - pole Podtytuł (ZK) - prefiks: " + Ekspkonf.GetParam("ZAMHEAD_PODTYTUL_ZK_PREFIX", ""));
                L?.Debug("  - pole Podtytuł (ZK) - sufiks: " + Ekspkonf.GetParam("ZAMHEAD_PODTYTUL_ZK_SUFIX", ""));
                L?.Debug("  - pole Realizuj jako (ZK): " + Ekspkonf.GetParam("ZAMHEAD_REALIZUJJAKO_ZK", ""));
                L?.Debug("  - pole Flaga (ZK): " + Ekspkonf.GetParam("ZAMHEAD_FLAGAWLASNA_ZK", ""));
                L?.Debug("  - pole Oryginał (ZD) - zawartość: " + Ekspkonf.GetParam("ZAMHEAD_NUMERZEWNETRZNY_ZD", "NUMERSTR"));
                L?.Debug("  - pole Oryginał (ZD) - prefiks: " + Ekspkonf.GetParam("ZAMHEAD_NUMERZEWNETRZNY_ZD_PREFIX", ""));
                L?.Debug("  - pole Oryginał (ZD) - sufiks: " + Ekspkonf.GetParam("ZAMHEAD_NUMERZEWNETRZNY_ZD_SUFIX", ""));
                L?.Debug("  - pole Podtytuł (ZD) - zawartość: " + Ekspkonf.GetParam("ZAMHEAD_PODTYTUL_ZD", ""));
                L?.Debug("  - pole Podtytuł (ZD) - prefiks: " + Ekspkonf.GetParam("ZAMHEAD_PODTYTUL_ZD_PREFIX", ""));
                L?.Debug("  - pole Podtytuł (ZD) - sufiks: " + Ekspkonf.GetParam("ZAMHEAD_PODTYTUL_ZD_SUFIX", ""));
                L?.Debug("  - pole Flaga (ZD): " + Ekspkonf.GetParam("ZAMHEAD_FLAGAWLASNA_ZD", ""));
                L?.Debug("  - pole Uwagi - wstawiaj numer pełny: " + (Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMERSTR", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - pole Uwagi - prefiks numeru pełnego: " + Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMERSTR_PREFIX", ""));
                L?.Debug("  - pole Uwagi - wstawiaj numer obcy: " + (Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMEROBCY", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - pole Uwagi - prefiks numeru obcego: " + Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMEROBCY_PREFIX", ""));
                L?.Debug("  - pole Uwagi - wstawiaj uwagi: " + (Ekspkonf.GetParam("ZAMHEAD_UWAGI_UWAGI", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - pole Uwagi - prefiks uwag: " + Ekspkonf.GetParam("ZAMHEAD_UWAGI_UWAGI_PREFIX", ""));
                L?.Debug("  - pole Uwagi - wstawiaj opis: " + (Ekspkonf.GetParam("ZAMHEAD_UWAGI_OPIS", "").Equals("1") ? "TAK" : "NIE"));
                L?.Debug("  - pole Uwagi - prefiks opisu: " + Ekspkonf.GetParam("ZAMHEAD_UWAGI_OPIS_PREFIX", ""));
                // When ZAMHEAD_POZYCJA_OPIS is unset the logged value is MODYFIKATOR rather than
                // empty.
                L?.Debug("  - pole Opis pozycji: " + Ekspkonf.GetParam("ZAMHEAD_POZYCJA_OPIS", "MODYFIKATOR"));
                L?.Debug("  - lista ID kategorii dla ZD: " + Ekspkonf.GetParam("ZAMHEAD_ZZ_IDKATEGORII", ""));
                // The blank line closes the block; any exception above is written to the console
                // and swallowed, so logging the configuration never stops the run.
                L?.Info("");
            } catch (Exception e) { Console.WriteLine("EWSubiektNexoApp.OnLogEkspKonf:\n" + e.ToString()); }
        }

        /// <summary>
        /// Hands the new connector the app's export settings, import settings and logger before
        /// returning it, so it works with the same configuration as the app.
        /// </summary>
        protected override FKConnector OnGetFKConnector() {
            var fk = new SubiektNexoConnector();
            fk.Ekspkonf = Ekspkonf;
            fk.Konfimport = Konfimport;
            fk.L = L;
            return fk;
        }

        /// <summary>
        /// sprawdza poprawność zdefiniowania kontrahenta
        /// </summary>
        public override bool SprawdzKontrahenta(Kontrahent k, out string err) {
            // Only null is rejected; any non-null contractor passes this check.
            err = "";
            if (k == null) { err = "nieokreślony kontrahent!"; return false; }
            return true;
        }

        /// <summary>
        /// sprawdza czy kontrahent istnieje w systemie FK
        /// </summary>
        public override bool IstniejeKontrahent(Kontrahent k, out int id, out string kod) {
            // k must not be null, because its Skrotnazwy is read at once. The lookup is by short
            // name first, and the stored Impeksp mapping is consulted only when that lookup yields
            // zero or less.
            kod = "";
            id = Nexo.GetIdKontrahenta(k.Skrotnazwy);
            // Fallback: takes the first Impeksp entry for this system (IdSystemOut 12) and the
            // configured source version, then converts its Idout with -1 as the default; -1 also
            // results when no entry matches. Example: the name lookup gives -1 and a matching
            // entry has Idout "57", so id becomes 57.
            if (id <= 0 && k.Impeksp != null && k.Impeksp.Length > 0) {
                Impeksp imps = Array.Find(k.Impeksp, i => i.Idsystemout == IdSystemOut && i.Wersjazrodla == Ekspkonf.Wersjazrodla);
                id = imps?.Idout.ToIntDef(-1) ?? -1;
            }
            // Any id of zero or more counts as found, and the symbol for that id is then read back
            // from Nexo into kod.
            if (id >= 0) {
                kod = Nexo.GetSymbolKontrahenta(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// eksportuje klienta - dodaje do bazy danych
        /// </summary>
        public override int EksportujKontrahenta(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod) {
            // The outputs are preset so that the early returns below still leave defined values
            // for the caller.
            exxid = -1;
            exxkod = "";
            L?.Debug($"  - walidacja {kod} ...");
            var k = DB.GetDbEntity<Kontrahent>(id, 1);
            // A validation failure returns 3 with the reason already placed in
            // ekspdetailstatusinfo by SprawdzKontrahenta.
            if (!SprawdzKontrahenta(k, out ekspdetailstatusinfo)) return 3;
            // sprawdź czy istnieje kontrahent
            if (IstniejeKontrahent(k, out exxid, out exxkod)) return 10;
            L?.Debug($"  - eksportowanie {kod} ...");
            // exxid and exxkod are passed by ref, so values set by Dodaj reach the caller; exxkod
            // is logged only on success.
            if (Nexo.Dodaj(k, ref exxid, ref exxkod, ref ekspdetailstatusinfo)) {
                L?.Info($"  - dodano {exxkod}");
                return 2;
            }
            return 3;
        }


        /// <summary>
        /// sprawdza poprawność zdefiniowania towaru
        /// </summary>
        public override bool SprawdzTowar(Towar t, out string err) {
            err = "";
            if (t == null) { err = "nieokreślony towar!"; return false; }
            // This label is used in every error message below: the goods' short name in quotes
            // plus its GoNet reference built from the goods id.
            var s = $"'{t.Skrotnazwy}' gonet://42/{t.Id}";
            // The unit and VAT names are checked for presence before Nexo is asked, so the Nexo
            // lookups are never called with an empty name. The order of the checks decides which
            // single error is reported.
            if (string.IsNullOrEmpty(t.Jednostka?.Nazwa)) { err = "brak jednostki miary dla towaru " + s + ", uzupełnij jednostkę i ponów eksport!"; return false; }
            if (string.IsNullOrEmpty(t.VAT?.Nazwa)) { err = "brak stawki VAT dla towaru " + s + ", uzupełnij stawkę i ponów eksport!"; return false; }
            if (!Nexo.IstniejeJednostkaMiary(t.Jednostka?.Nazwa)) {
                err = $"nieprawidłowa jednostka miary '{t.Jednostka?.Nazwa}' dla towaru {s}, załóż jednostkę w {SystemOut} i ponów eksport!"; return false;
            }
            if (!Nexo.IstniejeStawkaVat(t.VAT?.Nazwa)) {
                err = $"nieprawidłowa stawka VAT '{t.VAT?.Nazwa}' dla towaru {s}, załóż stawkę w {SystemOut} i ponów eksport!"; return false;
            }
            return true;
        }

        /// <summary>
        /// sprawdza czy towar istnieje w systemie FK
        /// </summary>
        public override bool IstniejeTowar(Towar t, out int id, out string kod) {
            kod = "";
            // Uses the same two-step lookup as IstniejeKontrahent: by short name first, then by
            // the Impeksp mapping for this system and source version.
            id = Nexo.GetIdTowaru(t.Skrotnazwy);
            if (id <= 0 && t.Impeksp != null && t.Impeksp.Length > 0) {
                Impeksp imps = Array.Find(t.Impeksp, i => i.Idsystemout == IdSystemOut && i.Wersjazrodla == Ekspkonf.Wersjazrodla);
                id = imps?.Idout.ToIntDef(-1) ?? -1;
            }
            if (id >= 0) {
                kod = Nexo.GetSymbolTowaru(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// eksportuje towar - dodaje do bazy danych
        /// </summary>
        public override int EksportujTowar(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod) {
            exxid = -1;
            exxkod = "";
            L?.Debug($"  - walidacja {kod} ...");
            var t = DB.GetDbEntity<Towar>(id, 1);
            if (!SprawdzTowar(t, out ekspdetailstatusinfo)) return 3;
            // sprawdź czy istnieje towar
            if (IstniejeTowar(t, out exxid, out exxkod)) return 10;
            L?.Debug($"  - eksportowanie  {kod} ...");
            if (Nexo.Dodaj(t, ref exxid, ref exxkod, ref ekspdetailstatusinfo)) {
                L?.Info($"  - dodano {exxkod}");
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// sprawdza poprawność zdefiniowania zamowienia
        /// </summary>
        public override bool SprawdzZamowienie(Zamhead z, out string err) {
            // Each check assigns err and the method returns at the first failure, so only the
            // first failing reason reaches the caller.
            err = "";
            // kontrahent
            if (z == null) { err = "nieokreślone zamówienie!"; return false; }
            // The contractor is checked before the recipient's Id is compared, so a null
            // contractor returns here instead of throwing on z.Kontrahent.Id. The recipient is
            // validated only when it is present and differs by Id from the contractor.
            if (!SprawdzKontrahenta(z.Kontrahent, out err)) return false;
            // odbiorca
            if (z.Odbiorca != null && z.Kontrahent.Id != z.Odbiorca.Id) if (!SprawdzKontrahenta(z.Odbiorca, out err)) return false;
            // magazyn
            if (string.IsNullOrWhiteSpace(z.Magazyn?.Infostring)) { err = "Nieokreślony magazyn, lub kod magazynu!"; return false; }
            // pozycje
            if (z.Pozycje == null || z.Pozycje.Length == 0) { err = "zamówienie nie ma pozycji!"; return false; }
            // Each position must pass the goods check and its own unit and VAT checks. The
            // position's unit and VAT can differ from those of its goods, so they are checked
            // against Nexo separately. The loop stops at the first failing position, which the
            // message names by Lp.
            foreach (var p in z.Pozycje) {
                // towar
                if (!SprawdzTowar(p.Towar, out err)) return false;
                if (string.IsNullOrEmpty(p.Jednostka?.Nazwa)) { err = $"brak jednostki miary dla pozycji o Lp={p.Lp}, uzupełnij jednostkę i ponów eksport!"; return false; }
                if (string.IsNullOrEmpty(p.VAT?.Nazwa)) { err = $"brak stawki VAT dla pozycji o Lp={p.Lp}, uzupełnij stawkę i ponów eksport!"; return false; }
                if (!Nexo.IstniejeJednostkaMiary(p.Jednostka?.Nazwa)) {
                    err = $"nieprawidłowa jednostka miary '{p.Jednostka?.Nazwa}' dla pozycji o Lp={p.Lp}, załóż jednostkę w {SystemOut} i ponów eksport!"; return false;
                }
                if (!Nexo.IstniejeStawkaVat(p.VAT?.Nazwa)) {
                    err = $"nieprawidłowa stawka VAT '{p.VAT?.Nazwa}' dla pozycji o Lp={p.Lp}, załóż stawkę w {SystemOut} i ponów eksport!"; return false;
                }
            }
            return true;
        }

        /// <summary>
        /// sprawdza czy zamówienie istnieje w systemie FK
        /// </summary>
        public override bool IstniejeZamowienie(Zamhead z, out int id, out string kod) {
            // Always reports not found with id -1, so the existence step in EksportujZamowienie
            // never returns 10.
            id = -1;
            kod = "";
            return false;
        }

        /// <summary>
        /// eksportuje zamowienie - dodaje do bazy danych
        /// </summary>
        public override int EksportujZamowienie(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod) {
            // ekspdetailstatusinfo starts empty here because the failure branches below append to
            // it with +=.
            exxkod = "";
            exxid = -1;
            ekspdetailstatusinfo = "";
            L?.Debug($"  - walidacja {kod} ...");
            var z = DB.GetDbEntity<Zamhead>(id, 3);
            if (!SprawdzZamowienie(z, out ekspdetailstatusinfo)) return 3;
            if (IstniejeZamowienie(z, out exxid, out exxkod)) return 10; // nie może być bo nexo nie zwraca ani id ani kodu
            // istnienie kontrahenta (do automatycznego dodania)
            string skrotnazwyOut;
            // idOut and skrotnazwyOut are reused for the contractor, the recipient and every goods
            // item, and each lookup overwrites them.
            int idOut;
            // A missing contractor is added only when ZAMHEAD_DODAJ_KONTRAHENTA is exactly "1";
            // otherwise export stops with 3. On every path that succeeds, Skrotnazwy is replaced
            // by the Nexo symbol so that the order added below refers to it.
            if (!IstniejeKontrahent(z.Kontrahent, out idOut, out skrotnazwyOut)) {
                if (Ekspkonf.GetParam("ZAMHEAD_DODAJ_KONTRAHENTA", "") == "1") {
                    if (!Nexo.Dodaj(z.Kontrahent, ref idOut, ref skrotnazwyOut, ref ekspdetailstatusinfo)) {
                        ekspdetailstatusinfo += "Kontrahent o akronimie '" + z.Kontrahent.Skrotnazwy + "' nie istnieje i nie udało się go dodać (dodaj kontrahenta aby wyeksportować ofertę / zamówienie)!";
                        L?.Debug(ekspdetailstatusinfo);
                        return 3;
                    }
                    z.Kontrahent.Skrotnazwy = skrotnazwyOut;
                } else {
                    ekspdetailstatusinfo += "Kontrahent o akronimie '" + z.Kontrahent.Skrotnazwy + "' nie istnieje (dodaj kontrahenta aby wyeksportować ofertę / zamówienie)!";
                    L?.Debug(ekspdetailstatusinfo);
                    return 3;
                }
            } else { z.Kontrahent.Skrotnazwy = skrotnazwyOut; }


            // istnienie odbiorcy (do automatycznego dodania)
            if (z.Odbiorca != null) {
                // The recipient is resolved with the same rule and parameter as the contractor.
                // Unlike in SprawdzZamowienie, a recipient with the same Id as the contractor is
                // looked up again here.
                if (!IstniejeKontrahent(z.Odbiorca, out idOut, out skrotnazwyOut)) {
                    if (Ekspkonf.GetParam("ZAMHEAD_DODAJ_KONTRAHENTA", "") == "1") {
                        if (!Nexo.Dodaj(z.Odbiorca, ref idOut, ref skrotnazwyOut, ref ekspdetailstatusinfo)) {
                            ekspdetailstatusinfo += "Kontrahent o akronimie '" + z.Odbiorca.Skrotnazwy + "' nie istnieje i nie udało się go dodać (dodaj kontrahenta aby wyeksportować ofertę / zamówienie)!";
                            L?.Debug(ekspdetailstatusinfo);
                            return 3;
                        }
                        z.Odbiorca.Skrotnazwy = skrotnazwyOut;
                    } else {
                        ekspdetailstatusinfo += "Kontrahent o akronimie '" + z.Odbiorca.Skrotnazwy + "' nie istnieje (dodaj kontrahenta aby wyeksportować ofertę / zamówienie)!";
                        L?.Debug(ekspdetailstatusinfo);
                        return 3;
                    }
                } else { z.Odbiorca.Skrotnazwy = skrotnazwyOut; }
            }

            // istnienie towarów z pozycji (do automatycznego dodania)
            foreach (Zamdetail p in z.Pozycje) {
                // Goods use ZAMHEAD_DODAJ_TOWAR instead. The first item that is missing and cannot
                // be added ends the export with 3, and the order itself is then never sent.
                if (!IstniejeTowar(p.Towar, out idOut, out skrotnazwyOut)) {
                    if (Ekspkonf.GetParam("ZAMHEAD_DODAJ_TOWAR", "") == "1") {
                        if (!Nexo.Dodaj(p.Towar, ref idOut, ref skrotnazwyOut, ref ekspdetailstatusinfo)) {
                            ekspdetailstatusinfo += "Towar o kodzie '" + p.Towar.Skrotnazwy + "' nie istnieje i nie udało się go dodać (dodaj towar aby wyeksportować ofertę / zamówienie)!";
                            L?.Debug(ekspdetailstatusinfo);
                            return 3;
                        }
                        p.Towar.Skrotnazwy = skrotnazwyOut;
                    } else {
                        ekspdetailstatusinfo += "Towar o kodzie '" + p.Towar.Skrotnazwy + "' nie istnieje (dodaj towar aby wyeksportować ofertę / zamówienie)!";
                        L?.Debug(ekspdetailstatusinfo);
                        return 3;
                    }
                } else { p.Towar.Skrotnazwy = skrotnazwyOut; }

            }
            L?.Debug($"  - eksportowanie  {kod} ...");
            // The order itself is sent only after all referenced parties and goods have been found
            // or added and their codes rewritten; exxid and exxkod are passed by ref.
            if (Nexo.Dodaj(z, ref exxid, ref exxkod, ref ekspdetailstatusinfo)) {
                L?.Info($"  - dodano {exxkod}");
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// sprawdza poprawność zdefiniowania faktury
        /// </summary>
        public override bool SprawdzFakture(Fakhead f, out string err) {
            // Accepts only sales invoices (Idtypu 2) that are not corrections (Idkorygowanej 0 or
            // less) and not of another kind (Idrodzaj 0 or less), checked in that order. Example:
            // an invoice with Idtypu 2 and Idkorygowanej 15 fails on the second check.
            err = "";
            if (f == null) { err = "nieokreślona faktura!"; return false; }
            if (f.Idtypu != 2) { err = "pobieranie możliwe jest tylko dla faktur sprzedażowych!"; return false; }
            if (f.Idkorygowanej > 0) { err = "pobieranie możliwe jest tylko dla faktur (nie dla korekt)!"; return false; }
            if (f.Idrodzaj > 0) { err = "pobieranie możliwe jest tylko dla zwykłych faktur (nie dla zaliczkowych i proform)!"; return false; }
            // czy istnieje faktura
            if (IstniejeFaktura(f, out int id)) {
                // The invoice must exist in Nexo under its full number, and the id found there
                // must equal the id stored in GoNet for this system and the import configuration's
                // source version.
                if (f.IdOut(IdSystemOut, Konfimport.Wersjazrodla) != id) { err = "id faktury w GoNet różni się od id faktury w systemie zewnętrznym!"; return false; }
            } else { err = "nie znaleziono dokumentu " + f.Numer_str + " w systemie FK!"; return false; }
            return true;
        }

        /// <summary>
        /// sprawdza czy faktura istnieje w systemie FK
        /// </summary>
        public override bool IstniejeFaktura(Fakhead f, out int id) {
            // Looks the invoice up by its full number Numer_str. Only a positive id counts as
            // found, whereas the contractor and goods lookups also accept zero.
            id = Nexo.GetIdFaktury(f.Numer_str);
            return id > 0;
        }

        /// <summary>
        /// pobiera fakturę z bazy danych systemu FK do fakheada
        /// </summary>
        public override int PobierzFakture(int id, string kod, out string ekspdetailstatusinfo) {
            // The EKSPORT_KATALOG check runs before the invoice is loaded, so a missing directory
            // fails every invoice with 3.
            if (!SprawdzParametryEksportu(out ekspdetailstatusinfo)) return 3;
            L?.Debug($"  - walidacja '{kod}' ...");
            Fakhead f = DB.GetDbEntity<Fakhead>(id, 1);
            if (!SprawdzFakture(f, out ekspdetailstatusinfo)) return 3;
            L?.Debug($"  - pobieranie  '{kod}' ...");
            // exxid and exxkod only fill the by-ref parameters of Dodaj; whatever it sets in them
            // is not returned to the caller.
            int exxid = 0;
            string exxkod = null;
            if (Nexo.Dodaj(f, ref exxid, ref exxkod, ref ekspdetailstatusinfo)) return 2;
            return 3;
        }

        /// <summary>
        /// sprawdzenie parametrów
        /// </summary>
        public bool SprawdzParametryEksportu(out string err) {
            // EKSPORT_KATALOG must be non-blank and name an existing path. Path.Exists is true for
            // files as well as directories, so a file path also passes. Example: if the directory
            // eksport is absent, err becomes: katalog "eksport" nie istnieje.
            err = "";
            var s = Ekspkonf.GetParam("EKSPORT_KATALOG", "");
            if (string.IsNullOrWhiteSpace(s)) { err = "nieokreślony parametr: EKSPORT_KATALOG"; return false; }
            if (!Path.Exists(s)) { err = "katalog \"" + s + "\" nie istnieje"; return false; }

            return true;
        }
    }
}
