using Xunit;

// The game runs on one Unity stand-in with static state (objects, frame loop, service locator):
// tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
