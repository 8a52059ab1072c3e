// The engine stand-in keeps one scene in static state: tests that play the game run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
