using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MelraZo.Tests")]
