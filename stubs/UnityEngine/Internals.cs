// The player (Unity's part, run on the engine stand-in) feeds the session file into the stand-in.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]
