using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible", Justification = "<Pending>", Scope = "member", Target = "~F:TextExtractor.ViewModels.MainWindow_ViewModel.OriginalMap")]
