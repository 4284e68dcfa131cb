/*
 * Entry point: builds the Subiekt Nexo export app and runs its Execute method.
 */
using GoNetConsole;
using EWSubiektNexo;

class Program {
    static void Main(string[] args) => new EWSubiektNexoApp().Execute();
}
