// The tests share the program's static state (data folder, registry, singletons): they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
