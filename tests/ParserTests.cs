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

        // Unbalanced parentheses give 0 and a message; a good expression leaves the message empty.
        [Fact]
        public void Parse_ReportsMissingParentheses()
        {
            Parser parser = new(); // Parser whose message is read after the bad expression.
            Assert.Equal(0, parser.Parse("((1")); // Checking that no calculation was done.
            Assert.Equal("2 parenthese(s) missing.", parser.message); // Checking the message.

            Parser goodParser = new(); // Parser whose message is read after the good expression.
            goodParser.Parse("1+1"); // Evaluating a balanced expression.
            Assert.Equal("", goodParser.message); // Checking that no message was set.
        }

        // Each level is rounded to three decimals before it is used outside its parentheses.
        [Fact]
        public void Parse_RoundsEachLevelToThreeDecimals()
        {
            Assert.Equal(0.999, new Parser().Parse("(1/3)*3")); // Checking the rounded inner result.
        }
    }
}
