/*
 * Base for console runs. Execute logs Debug and above to the console, opens the database from
 * GONET_DB and calls OnExecute. Any exception becomes an error line and exit code 1.
 */
using GoNetCommon.DB;
using NLog;

namespace GoNetConsole {
    // program konsolowy GoNet: log na konsolę, baza danych z GONET_DB
    public abstract class GoNetConsoleApp {
        public Logger L { get; set; }
        public GoNetDB DB { get; set; }

        protected abstract void OnExecute();

        public void Execute() {
            LogManager.Setup().LoadConfiguration(c => c.ForLogger().FilterMinLevel(LogLevel.Debug).WriteToConsole("${level:uppercase=true} ${message}"));
            L = LogManager.GetLogger(GetType().Name);
            try {
                DB = new GoNetDB(Environment.GetEnvironmentVariable("GONET_DB"));
                OnExecute();
            } catch (Exception e) {
                L.Error(e.ToString());
                Environment.ExitCode = 1;
            }
        }
    }
}
