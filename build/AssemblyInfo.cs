// Build glue: lets the tests reach the product's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Telvonex.Tests")]
