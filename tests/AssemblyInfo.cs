// Mono's WinForms (X11) is not safe across threads: test collections run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
