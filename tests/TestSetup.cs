using Xunit;

// The platform's data folder, sessions and registry are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
