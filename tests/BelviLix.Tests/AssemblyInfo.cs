// The Revit stand-in keeps the active document and the shown dialogs in statics, so test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
