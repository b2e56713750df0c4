using System.Runtime.CompilerServices;

// The tests build wizard pages the way MethodWidget does (LoggedInstance).
[assembly: InternalsVisibleTo("Controls.Tests")]
