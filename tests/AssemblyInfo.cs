// Tests share process-wide state (env vars, the settings file, connectivity), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
