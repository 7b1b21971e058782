using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TA.TAES.Common.Tests")]
