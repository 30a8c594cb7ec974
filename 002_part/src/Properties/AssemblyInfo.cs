[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TradeManager.Tests")]
