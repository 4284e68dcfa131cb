/*
 * Loads entities from PostgreSQL by reflection and runs parameterised statements. Each load maps a
 * class to the table of its lower-cased name and each property to a column. It follows related
 * classes and arrays down to a chosen depth. Every call opens and closes its own connection.
 */
using Npgsql;

namespace GoNetCommon.DB {
    // baza danych GoNet - encje wczytywane przez refleksję: tabela i kolumny jak klasa i jej właściwości
    public class GoNetDB {
        private readonly string polaczenie;

        public GoNetDB(string polaczenie) { this.polaczenie = polaczenie; }

        public T GetDbEntity<T>(int id, int depth) =>
            GetDbEntities<T>("id", id, depth).FirstOrDefault();

        public T[] GetDbEntities<T>(string column, object value, int depth) =>
            Wczytaj(typeof(T), column, value, depth).Cast<T>().ToArray();

        public void Execute(string sql, params object[] args) {
            using var c = new NpgsqlConnection(polaczenie);
            c.Open();
            Polecenie(c, sql, args).ExecuteNonQuery();
        }

        private static NpgsqlCommand Polecenie(NpgsqlConnection c, string sql, object[] args) {
            var cmd = new NpgsqlCommand(sql, c);
            // Unnamed parameters bind by position to $1, $2 and so on, and a null argument goes
            // out as SQL NULL.
            foreach (var a in args) cmd.Parameters.Add(new NpgsqlParameter { Value = a ?? DBNull.Value });
            return cmd;
        }

        // wiersze tabeli typu t, w których column = value; depth - ile poziomów encji powiązanych wczytać
        private List<object> Wczytaj(Type t, string column, object value, int depth) {
            var wiersze = new List<Dictionary<string, object>>();
            using (var c = new NpgsqlConnection(polaczenie)) {
                c.Open();
                // Only value is a parameter: the table and column names are written into the SQL
                // text. Rows come back in id order.
                using var r = Polecenie(c, $"select * from {t.Name.ToLower()} where {column} = $1 order by id", [value]).ExecuteReader();
                while (r.Read()) wiersze.Add(Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, r.GetValue));
            }
            return wiersze.Select(w => {
                var o = Activator.CreateInstance(t);
                foreach (var p in t.GetProperties()) {
                    var typ = p.PropertyType;
                    if (typ.IsArray) {
                        if (depth <= 0) continue;
                        // Children are the rows whose id<parent class> column equals this row's
                        // id, e.g. ekspkonfparam where idekspkonf is the Ekspkonf id. When depth
                        // is 0 the array stays null.
                        var lista = Wczytaj(typ.GetElementType(), "id" + t.Name.ToLower(), w["id"], depth - 1);
                        var tablica = Array.CreateInstance(typ.GetElementType(), lista.Count);
                        Array.Copy(lista.ToArray(), tablica, lista.Count);
                        p.SetValue(o, tablica);
                    } else if (typ.IsClass && typ != typeof(string)) {
                        // The foreign key column is id<property name>, so Zamhead.Odbiorca reads
                        // idodbiorca from the kontrahent table. A NULL key arrives as DBNull,
                        // which is not an int, so the property stays null.
                        if (depth > 0 && w.GetValueOrDefault("id" + p.Name.ToLower()) is int id)
                            p.SetValue(o, Wczytaj(typ, "id", id, depth - 1).FirstOrDefault());
                    } else if (w.GetValueOrDefault(p.Name.ToLower()) is object v && v != DBNull.Value) {
                        p.SetValue(o, Convert.ChangeType(v, typ));
                    }
                }
                return o;
            }).ToList();
        }
    }
}
