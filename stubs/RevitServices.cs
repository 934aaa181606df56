// Plain stand-in for DynamoRevit's RevitServices, which no registry serves: the document that Dynamo works on is the
// one that the tests or the example set.
using Autodesk.Revit.DB;

namespace RevitServices.Persistence
{
    public class DocumentManager
    {
        private DocumentManager()
        {
        }

        public static DocumentManager Instance { get; } = new DocumentManager();

        public Document CurrentDBDocument { get; set; }
    }
}

namespace RevitServices.Transactions
{
    // The library imports this namespace and uses nothing from it.
    internal static class TransactionsNamespace
    {
    }
}
