// The game's tests share the engine stand-in's static state: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
