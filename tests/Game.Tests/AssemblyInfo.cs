// The game keeps its state in statics (Env) and one frame loop, as Unity does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
