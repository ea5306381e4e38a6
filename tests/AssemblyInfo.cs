using Xunit;

// Tests set process-wide environment variables and registry keys, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
