using Xunit;

// Tests share the engine stand-in's static state (frame loop, scenes, time): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
