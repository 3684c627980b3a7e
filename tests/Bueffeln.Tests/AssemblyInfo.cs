using Xunit;

// The app keeps static state (services, settings, the database), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
