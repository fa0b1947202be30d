using Xunit;

// Mono's WinForms keeps one X11 connection for the process: forms opened by tests on several
// threads at once disturb each other's message loops, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
