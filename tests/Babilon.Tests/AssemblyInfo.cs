// The tests share the program's static state (DM.Felhasznalo, the server's settings) and the local
// Firebird server, so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
