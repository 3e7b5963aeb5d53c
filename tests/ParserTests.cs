using System.Globalization;
using Xunit;

namespace valvonix.Tests
{
    public class ParserTests
    {
        // The job: an expression built in the window is evaluated by a fresh Parser, as MainWindow.Parse does.
        [Fact]
        public void Parse_EvaluatesExpressionWithPrecedenceAndParentheses()
        {
            Assert.Equal(11.5, new Parser().Parse("2*(3+4)-5/(1+1)")); // Checking the result of a mixed expression.
        }

        // Operators of equal precedence are applied from left to right.
        [Theory]
        [InlineData("8/2*2", 8)]
        [InlineData("2-3-4", -5)]
        public void Parse_AppliesEqualPrecedenceLeftToRight(string expression, double expected)
        {
            Assert.Equal(expected, new Parser().Parse(expression)); // Checking the result of the chain.
        }

        // Nested groups and sibling groups inside them are each matched with their own closing parenthesis.
        [Fact]
        public void Parse_EvaluatesNestedAndSiblingParentheses()
        {
            Assert.Equal(21, new Parser().Parse("((1+2)*(3+4))")); // Checking the result of the nested groups.
        }

        // An expression that cannot be calculated gives 0 and a message; a good one leaves the message empty.
        [Theory]
        [InlineData("((1", 0, "2 parenthese(s) missing.")]
        [InlineData("1)*(2", 0, "2 parenthese(s) missing.")]
        [InlineData("5+()", 0, "Empty parentheses.")]
        [InlineData("1.2.3", 0, "Invalid number: 1.2.3")]
        [InlineData("1+1", 2, "")]
        public void Parse_ReportsExpressionsItCannotCalculate(string expression, double expected, string expectedMessage)
        {
            Parser parser = new(); // Parser whose message is read after the expression.
            Assert.Equal(expected, parser.Parse(expression)); // Checking the result.
            Assert.Equal(expectedMessage, parser.message); // Checking the message.
        }

        // A '-' with no left operand is the sign of what follows it, a number or a parenthesis.
        [Theory]
        [InlineData("5*-3", -15)]
        [InlineData("2*-(1+2)", -6)]
        public void Parse_ReadsSigns(string expression, double expected)
        {
            Assert.Equal(expected, new Parser().Parse(expression)); // Checking the result.
        }

        // Only the final result is rounded to three decimals, not the result of each parenthesis.
        [Fact]
        public void Parse_RoundsOnlyTheFinalResult()
        {
            Assert.Equal(1, new Parser().Parse("(1/3)*3")); // Checking that the inner result was used in full.
            Assert.Equal(0.667, new Parser().Parse("2/3")); // Checking the rounded final result.
        }

        // The expression writes numbers with a '.', whatever decimal mark the culture uses.
        [Fact]
        public void Parse_ReadsDecimalPointUnderCommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture; // Culture to restore after the test.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // Using a culture whose decimal mark is a comma.
            try
            {
                Assert.Equal(3, new Parser().Parse("1.5*2")); // Checking that 1.5 is read as one and a half.
            }
            finally
            {
                CultureInfo.CurrentCulture = culture; // Restoring the culture.
            }
        }
    }
}
