/*
 * Holds the export configuration, import settings and logger a connector works with, plus an int
 * parse with a fallback.
 */
using GoNetCommon.Entities;
using NLog;

namespace GoNetCommon {
    // połączenie z systemem FK - konfiguracja eksportu i log
    public class FKConnector {
        public Ekspkonf Ekspkonf { get; set; }
        public Konfimport Konfimport { get; set; }
        public Logger L { get; set; }
    }

    public static class Konwersje {
        public static int ToIntDef(this string s, int domyslna) =>
            int.TryParse(s, out int i) ? i : domyslna;
    }
}
