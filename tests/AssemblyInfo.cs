using Xunit;

// WinForms under Mono and the stand-in device's ports are shared by the whole process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
