using System;
using System.Collections.Generic;
using System.Globalization;

namespace valvonix
{
    /// <summary>
    /// Parser instance holds state between calls: tokens, idTokens and nPar are never cleared, so a
    /// second Parse on the same object would reuse the earlier tokens. MainWindow creates a fresh
    /// Parser for each evaluation, which keeps that from happening.
    /// </summary>
    internal class Parser
    {
        public String message = ""; // Variable to store any parser calculation errors.
        private String expression = ""; // Variable to store the expression given to the parser.
        private List<String> tokens = new(); // List to store each element of the expression (splitted).
        private int nPar; // Variable to keep track of the number of parentheses found in the expression.
        // Variable to store each token paired with its identification (numbers, operators, parentheses).
        private List<List<String>> idTokens = new();

        /*
            How to parse expressions:
            1. Tokenizing: Break down the expression into meaningful units (tokens) that represent numbers, operators, and parentheses.
            2. Checking: Verify that the parentheses are properly balanced.
            3. Identifying: Assign an identification (number, operator, parentheses) to each token.
            4. Calculating: Evaluate the expression step by step, performing the necessary operations according to the operator precedence and associativity rules.
        */

        public double Parse(string e) // Main function of the parser.
        {
            message = ""; // Clearing the calculation message error for a new one.

            double result = 0; // Variable to store the result of the calculation.

            expression = e; // Storing the received expression.

            Tokenize(); // Splitting the expression into tokens.

            // When the parentheses are unbalanced or empty, or a number is invalid, no calculation
            // is done and the result stays 0, with message explaining the problem.
            if (Check()) // Checking for possible errors. If none found:
            {
                Identify(); // Identifying each token.

                if (message.Equals("")) // In case Identify found no invalid number:
                {
                    // Calculating the result, rounded to three decimals once the whole expression is done.
                    result = Math.Round(Calculate(idTokens, nPar), 3);
                }
            }

            return result; // Returning the calculated result.
        }


        private void Tokenize() // Function to split the expression into tokens.
        {
            String Operators = "+-*/"; // String used to check if a character is an operator.
            String Parentheses = "()"; // String used to check if a character is a parenthesis.
            String currentNumber = ""; // String where numbers parts are stored until an operator is found.

            for (int i = 0; i < expression.Length; i++) // For each expression element:
            {
                char currentChar = expression[i]; // Getting the current character examined.

                // The decimal point is gathered into the number string as well, so "1.2.3" becomes
                // one token. That token then fails TryParse in Identify.
                if (Char.IsDigit(currentChar) || currentChar == '.') // In case the character is a number or a dot:
                {
                    currentNumber += currentChar; // Appending the character to the number string.

                    // A number is only flushed at an operator, at a parenthesis, or at the last
                    // character. Without this step a trailing number would be lost.
                    if (i == expression.Length - 1) // And in case it is the last number of the expression:
                    {
                        tokens.Add(currentNumber); // Add the number to the tokens.
                    }
                }
                // A '+' or '-' with nothing before it, or straight after an operator or '(', has no
                // left operand: it is the sign of the number that follows, so 5*-3 gives -15.
                else if ((currentChar == '+' || currentChar == '-') && currentNumber.Equals("")
                    && (tokens.Count == 0 || "+-*/(".Contains(tokens[tokens.Count - 1]))) // In case the character is a sign:
                {
                    currentNumber += currentChar; // Starting the number string with its sign.
                }
                else if (Operators.Contains(currentChar)) // In case the character is an operator:
                {
                    if (!currentNumber.Equals("")) // Checking if a number string has already been formed.
                    {
                        tokens.Add(currentNumber); // Adding the number string to the tokens.

                        currentNumber = ""; // And clearing the number string in case a subsequent number is found.
                    }

                    tokens.Add(currentChar.ToString()); // Adding the operator to the tokens as there cannot be numbers with more than one character.
                }
                else if (Parentheses.Contains(currentChar)) // In case the character is a parenthesis:
                {
                    if (currentNumber.Equals("+") || currentNumber.Equals("-")) // In case the number string is only a sign, such as in 5*-(2):
                    {
                        tokens.Add(currentNumber + "1"); // Adding the sign as a factor of 1 or -1.
                        tokens.Add("*"); // Adding the multiplication of that factor by the parenthesis.
                        currentNumber = ""; // And clearing the number string, as the sign has been used.
                    }

                    if (!currentNumber.Equals("")) // Checking if a number string has already been formed.
                    {
                        tokens.Add(currentNumber); // Adding the number string to the tokens.

                        currentNumber = ""; // And clearing the number string in case a subsequent number is found.
                    }

                    tokens.Add(currentChar.ToString()); // Adding the parenthesis to the tokens as there cannot be numbers with more than one character.
                }
            }
        }


        private bool Check() // Function to check if any checked errors were found in the expression.
        {
            int countOPar = 0; // Counter to keep track of the number of opening parentheses, to check if any mis-closings have occurred.
            int countCPar = 0; // Counter to keep track of the number of closing parentheses that close an opening one, to check if any mis-closings have occurred.
            int countNoOPar = 0; // Counter to keep track of the number of closing parentheses that come with no opening one still open.
            bool check = false; // Boolean to be returned after checking the expression for errors. Defaults to `false`.

            foreach (String token in tokens) // For each token:
            {
                if (token.Equals("(")) // In case the token is an opening parenthesis:
                {
                    countOPar++; // Incrementing the counter for opening parentheses.
                }
                else if (token.Equals(")")) // In case the token is a closing parenthesis:
                {
                    if (countCPar < countOPar) // In case an opening parenthesis is still open:
                    {
                        countCPar++; // Incrementing the counter for closing parentheses.
                    }
                    else // In case no opening parenthesis is open, so a '(' is missing before it:
                    {
                        countNoOPar++; // Incrementing the counter for closing parentheses with no opening one.
                    }
                }
            }

            // A ')' that comes before its '(' counts as missing one, so ")(" fails this check
            // with two parentheses missing even though the totals are the same.
            if (countOPar != countCPar || countNoOPar > 0) // In case both counters don't have the same amount, or a ')' had no '(':
            {
                // For example, "((1)" has one more '(' than ')', so the message reads "1
                // parenthese(s) missing."
                message = (Math.Abs(countOPar - countCPar) + countNoOPar) + " parenthese(s) missing."; // Setting the error message.
                check = false; // Returning 'false' as the check isn't successful.
            }
            else if (String.Concat(tokens).Contains("()")) // In case a pair of parentheses holds nothing to calculate:
            {
                message = "Empty parentheses."; // Setting the error message.
                check = false; // Returning 'false' as the check isn't successful.
            }
            else // In case both counters are the same and no pair is empty:
            {
                check = true; // Returning 'true' as the check is successful.
            }

            return check;
        }


        private void Identify() // Function to identify the tokens of the expression.
        {
            foreach (string token in tokens) // For each token:
            {
                double num; // Variable to store the numeric value in case the token is a number.

                // The expression always writes numbers with a '.', so they are read with the
                // invariant culture, and then stored as the current culture writes them, which is
                // how Calculate reads them back.
                if (Double.TryParse(token, CultureInfo.InvariantCulture, out num)) // In case the token is a number:
                {
                    var idToken = new List<String> // An identification tuple is created.
                    {
                        "NUMBER", // Storing the information that the token is a number.
                        num.ToString() // Storing the number the token holds.
                    };

                    idTokens.Add(idToken); // The tuple is added to the `idTokens` list.
                }
                else if (token.Equals("+") || token.Equals("-")
                    || token.Equals("*") || token.Equals("/")) // In case the token is an operator:
                {
                    var idToken = new List<String>
                    {
                        "OPERATOR",
                        token
                    };

                    idTokens.Add(idToken);
                }
                else if (token.Equals("(")) // In case the token is an opening parenthesis:
                {
                    var idToken = new List<String>
                    {
                        "PARENTHESE",
                        token
                    };

                    idTokens.Add(idToken);

                    // Only opening parentheses are counted, so nPar is the number of pairs.
                    // Calculate uses it as the scan limit for the outermost level.
                    nPar++; // Incrementing the total number of parentheses in the expression.
                }
                else if (token.Equals(")")) // In case the token is a closing parenthesis:
                {
                    var idToken = new List<String>
                    {
                        "PARENTHESE",
                        token
                    };

                    idTokens.Add(idToken);
                }
                else // In case the token is a number that TryParse rejects, such as "1.2.3":
                {
                    message = "Invalid number: " + token; // Setting the error message.
                }
            }
        }


        private double Calculate(List<List<String>> idT, int nP) // Function to calculate the result of the expression.
        {
            // NOTE: Multiplication and division are performed before addition and subtraction.

            // In case the expression has a parenthesized operation:
            for (int i = 0; i < idT.Count; i++) // Each token is analyzed:
            {
                if (idT[i][1].Equals("(")) // In case its an opening parenthesis:
                {
                    int j = 0; // Integer to store the number of tokens included inside the parentheses, being updated as more tokens are found.
                    var innerExpression = new List<List<String>>(); // Separating the tokens in another list to perform the operation within the parentheses.
                    int countOPar = 1; // Integer to store the number of opening parentheses, being updated as more opening parentheses are found.
                    int pairCount = 0; // Counter to store the number of closing parentheses found, in order to check if the corresponding pair was found.

                    // The loop relies on Check having balanced the parentheses; if no matching ')'
                    // existed, i + 1 + j would run past the end of idT and throw.
                    while (pairCount < nP) // While the corresponding pair parentheses counter is smaller than the number of parentheses in the expression:
                    {
                        if (idT[i + 1 + j][1].Equals("(")) // In case the token is an opening parenthesis:
                        {
                            countOPar++; // Updating the count for opening parentheses.
                        }

                        if (idT[i + 1 + j][1].Equals(")")) // In case the token is a closing parenthesis:
                        {
                            // Opening parentheses are counted from 1 for the one at i, so a ')'
                            // closes the outer pair only when every inner '(' already has its ')'.
                            // For example, in "((2))" the first ')' raises pairCount to 1 and the
                            // second ends the scan.
                            if (countOPar > pairCount + 1) // In case the number of opening parentheses found is greater than the number of closing parentheses:
                            {
                                pairCount++; // Incrementing the count of closing parenthese found.
                            }
                            else // In case the number of opening parentheses found is smaller than the number of closing parentheses:
                            {
                                // Setting pairCount to nP ends the while loop, and the check just
                                // below then keeps the closing parenthesis out of innerExpression.
                                pairCount = nP; // Updating the count for closing parentheses.
                            }
                        }

                        if (pairCount < nP) // In case the corresponding pair parentheses counter is smaller than the number of parentheses:
                        {
                            innerExpression.Add(idT[i + 1 + j]); // Adding the tokens to the innerExpression list.
                        }

                        j++; // Incrementing the number of encapsuled tokens.
                    }

                    // countOPar is passed as the new nP, so the inner call's scan limit is the
                    // number of '(' inside this group plus the outer one. For "(2+(3))" that value
                    // is 2.
                    double result = Calculate(innerExpression, countOPar); // Recursively calling Calculate in the case of nested parentheses operations.

                    // After the inner expression has been calculated, removing the parenthesized operation from the original list:
                    idT.RemoveRange(i, j + 1); // Removing the tokens between and the opening and closing of the parenthesized expression.

                    // The result goes back as text through ToString and is read again with
                    // Double.Parse. Both use the current culture, so the round trip stays
                    // consistent even where the decimal mark is a comma.
                    idT.Insert(i, new List<String> { "NUMBER", result.ToString() }); // Adding their result in the same position, so they can be used by the rest of the expression.

                    // Resetting to 0 and then letting the for-increment run restarts the scan at
                    // index 1. Index 0 can then only be the number just inserted, or a token that
                    // was already scanned.
                    i = 0; // Starting the analysis of tokens again, as the new result was added.
                }
            }

            // In case the expression has a multiplication or division:
            for (int i = 0; i < idT.Count; i++) // Each token is analyzed:
            {
                string optr = idT[i][1]; // Operator.

                if (optr.Equals("*") || optr.Equals("/")) // In case an operator is found:
                {
                    // This assumes an operator always has a number on each side. MainWindow keeps
                    // that true by putting a 0 before a leading operator and after a trailing one.
                    // A '*' at index 0 would make i - 1 equal to -1 and throw.
                    double operand1 = Double.Parse(idT[i - 1][1]); // Left operand.
                    double operand2 = Double.Parse(idT[i + 1][1]); // Right operand.
                    double result = PerformOperation(operand1, operand2, optr); // Performing the operation.

                    // Replacing the operation with the result on its place:
                    var resultToken = new List<String> { "NUMBER", result.ToString() }; // Storing the result as a token.

                    // Removing tokens from i-1 (left operand) to i+1 (right operand) and replacing them with the result:
                    idT.RemoveAt(i + 1); // Removing right operand.
                    // Operands are removed from right to left so that the earlier indexes are
                    // still valid when they are removed.
                    idT.RemoveAt(i); // Removing operator.
                    idT.RemoveAt(i - 1); // Removing left operand.

                    idT.Insert(i - 1, resultToken); // Adding the result in the place of the left operand.

                    // The pass restarts from the left after each reduction, so operations of equal
                    // precedence are applied left to right. For example, 8/2*2 gives 4*2 = 8.
                    i = 0; // Starting the analysis of tokens again, as the new result was added.
                }
            }

            // In case the expression hasn't any multiplication or division, or just finished any of those:
            for (int i = 0; i < idT.Count; i++) // Each token is analyzed:
            {
                string optr = idT[i][1]; // Operator.

                if (optr.Equals("+") || optr.Equals("-")) // In case an operator is found:
                {
                    // '-' is treated only as a binary operator, so a negative result such as "-3",
                    // once put back into the list, parses as a single number token.
                    double operand1 = Double.Parse(idT[i - 1][1]); // Left operand.
                    double operand2 = Double.Parse(idT[i + 1][1]); // Right operand.
                    double result = PerformOperation(operand1, operand2, optr); // Performing the operation.

                    // Replacing the operation with the result on its place:
                    var resultToken = new List<String> { "NUMBER", result.ToString() }; // Storing the result as a token.

                    // Removing tokens from i-1 (left operand) to i+1 (right operand) and replacing them with the result:
                    idT.RemoveAt(i + 1); // Removing right operand.
                    idT.RemoveAt(i); // Removing operator.
                    idT.RemoveAt(i - 1); // Removing left operand.

                    idT.Insert(i - 1, resultToken); // Adding the result in the place of the left operand.

                    i = 0; // Starting the analysis of tokens again, as the new result was added.
                }
            }

            // No rounding is done here, so the result of a parenthesised group is used outside it
            // in full. For example, (1/3)*3 gives 1; Parse rounds only the final result.
            return Double.Parse(idT[0][1]); // Returning the only token left, as it has the result of the whole expression.
        }


        private double PerformOperation(double leftOperand, double rightOperand, string op) // Function to calculate the result of an operation.
        {
            switch (op) // Switch to define which operation to perform, according to the operator analyzed.
            {
                case "+":
                    return leftOperand + rightOperand;
                case "-":
                    return leftOperand - rightOperand;
                case "*":
                    return leftOperand * rightOperand;
                case "/":
                    // Dividing by zero gives Infinity or NaN rather than throwing, because these
                    // are doubles.
                    return leftOperand / rightOperand;
                default:
                    throw new ArgumentException("Invalid operator: " + op);
            }
        }
    }
}
