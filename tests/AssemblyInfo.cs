// Every test shares the engine stand-in's static state, so none runs in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
