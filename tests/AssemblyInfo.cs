using Xunit;

// Parts share the registry (HKCU under $HOME/.mono) and local ports; run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
