/*
 * Runs one export pass for the system given by IdSystemOut. It loads that system's configuration,
 * lets the subclass log it and build its connector, then hands each pending ekspdetail row to the
 * handler chosen by its table. Each result is written back to its row. A successful export with an
 * external id is also recorded in impeksp.
 */
using GoNetCommon;
using GoNetCommon.Entities;
using GoNetConsole;

namespace GoNetEksport {
    // eksport kolejki GoNet (ekspdetail) do systemu FK
    public abstract class GoNetEksportApp : GoNetConsoleApp {
        public Ekspkonf Ekspkonf { get; set; }
        public Konfimport Konfimport { get; set; }
        public FKConnector FK { get; set; }

        public abstract string SystemOut { get; }
        public abstract int IdSystemOut { get; }
        public abstract void OnLogEkspkonf();
        protected abstract FKConnector OnGetFKConnector();
        public abstract bool SprawdzKontrahenta(Kontrahent k, out string err);
        public abstract bool IstniejeKontrahent(Kontrahent k, out int id, out string kod);
        public abstract int EksportujKontrahenta(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod);
        public abstract bool SprawdzTowar(Towar t, out string err);
        public abstract bool IstniejeTowar(Towar t, out int id, out string kod);
        public abstract int EksportujTowar(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod);
        public abstract bool SprawdzZamowienie(Zamhead z, out string err);
        public abstract bool IstniejeZamowienie(Zamhead z, out int id, out string kod);
        public abstract int EksportujZamowienie(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod);
        public abstract bool SprawdzFakture(Fakhead f, out string err);
        public abstract bool IstniejeFaktura(Fakhead f, out int id);
        public abstract int PobierzFakture(int id, string kod, out string ekspdetailstatusinfo);

        protected override void OnExecute() {
            // Depth 1 also loads Konfimport and Parametry. With no matching configuration, [0]
            // throws and the base class ends the run with exit code 1.
            Ekspkonf = DB.GetDbEntities<Ekspkonf>("idsystemout", IdSystemOut, 1)[0];
            Konfimport = Ekspkonf.Konfimport;
            OnLogEkspkonf();
            FK = OnGetFKConnector();
            // The queue is read in full before the loop, so the updates below don't change what is
            // iterated. Only status 1 rows are handled. An exception from any handler ends the
            // run, and the rows after it stay at status 1.
            foreach (var e in DB.GetDbEntities<Ekspdetail>("idekspkonf", Ekspkonf.Id, 0).Where(e => e.Status == 1)) {
                L?.Info($"{e.Tabela} {e.Kod}:");
                int exxid = -1;
                string exxkod = "", info;
                // Any other table, such as fakhead, goes to PobierzFakture. That handler sets no
                // external id, so exxid stays -1 and nothing is added to impeksp.
                int status = e.Tabela switch {
                    "kontrahent" => EksportujKontrahenta(e.Idrekordu, e.Kod, out info, out exxid, out exxkod),
                    "towar" => EksportujTowar(e.Idrekordu, e.Kod, out info, out exxid, out exxkod),
                    "zamhead" => EksportujZamowienie(e.Idrekordu, e.Kod, out info, out exxid, out exxkod),
                    _ => PobierzFakture(e.Idrekordu, e.Kod, out info)
                };
                L?.Info($"  - status {status} {info}");
                DB.Execute("update ekspdetail set status = $1, statusinfo = $2, exxid = $3, exxkod = $4 where id = $5", status, info, exxid, exxkod, e.Id);
                // Only status 2 with a positive id is recorded. The column is id plus the table
                // name, e.g. idtowar for a towar row.
                if (status == 2 && exxid > 0)
                    DB.Execute($"insert into impeksp(id{e.Tabela}, idsystemout, wersjazrodla, idout) values ($1, $2, $3, $4)",
                        e.Idrekordu, IdSystemOut, Ekspkonf.Wersjazrodla, exxid.ToString());
            }
        }
    }
}
