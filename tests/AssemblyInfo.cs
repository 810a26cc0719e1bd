// The jobs' tests run one at a time: each plays the game frame by frame, and the stand-ins'
// sounds and requests take real time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
