using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace valvonix
{
    public partial class MainWindow : Window
    {
        private const string MSG_CLEAR = ""; // Constant to clear the message on a calculation, before any potential error is set.
        private char lastChar; // Variable to store the last character added to the calculation expression.

        private string expression = ""; // Variable to store the string of the calculation expression.
        private string dispExpression = ""; // Variable to display the current calculation expression.
        private string result = "0"; // Variable to store the result of the calculation.
        private string input = ""; // Variable to store buttons and keyboard input. Every click and keypress is stored here.

        public MainWindow() // Constructor.
        {
            // Initializing the labels for ´Expressions´, ´Result´ and ´Message´:
            InitializeComponent();

            // Setting their content:
            Expression.Text = expression;
            Result.Text = result;
            Message.Text = MSG_CLEAR;

            // Setting the event for input from the keyboard through calculator buttons (digits and operators):
            this.TextInput += Window_TextInput;

            // Setting the event for input from the keyboard through special keys:
            this.KeyDown += Window_KeyDown;
        }


        // Method to allow window dragging (maintaining the left button pressed) using the custom title bar shape:
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called while the left mouse button is held down, which is why it is
            // wired to MouseLeftButtonDown on the title bar rectangle.
            DragMove();
        }


        // Method for pressing minimize button on the window's title bar:
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }


        // Method for pressing close button on the window's title bar:
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the whole application, not only this window.
            Application.Current.Shutdown();
        }


        // Method for clicking calculation buttons (all except backspace) with the mouse:
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Every Button whose Click is wired to this handler has text content, so
            // Content.ToString gives the symbol that was pressed.
            var btn = sender as Button; // Defining the object source of the event.
            if (btn is not null) // In case the event source is a button:
            {
                input = btn.Content.ToString() ?? ""; // Update the `input` string to isolate its content.

                if (input.Equals("=")) // In case the button content is the equal sign `=`:
                {
                    Parse(); // Execute the 'Parse' function to obtain the calculation result.
                }
                else if (input.Equals("C")) // In case the button content is the clear button `C`:
                {
                    Clear(); // Execute the 'Clear' function to erase the calculation expression field and result.
                }
                else // In case the button content doesn't mean parsing or clearing:
                {
                    AddToExpression(); // Execute the 'AddToExpression' function to add the valid input of the button to the calculation expression.
                }
            }
        }


        // Method for typing keys on the keyboard (digits and operators):
        private void Window_TextInput(object sender, TextCompositionEventArgs e)
        {
            input = e.Text; // Update the 'input' string with the input received from the keyboard.

            // Contains does a substring test, so a multi-character text that appears inside this
            // set, or empty text, is also accepted.
            if ("0123456789.+-*/()".Contains(input)) // In case the received input is a digit, operator or parentheses:
            {
                AddToExpression(); // Execute the 'AddToExpression' function to add the valid input from the keyboard to the calculation expression.
            }
            else if(input.Equals("=")) // In case the received input is the equal sign `=`:
            {
                Parse(); // Execute the 'Parse' function to obtain the calculation result.
            }
        }


        // Method for pressing special function keys on the keyboard (enter, backspace, delete):
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) // In case the key is enter:
            {
                Parse(); // Execute the 'Parse' function to obtain the calculation result.
            }
            else if (e.Key == Key.Back) // In case the key is backspace:
            {
                RemoveLastCharacter(); // Execute the 'RemoveLastCharacter' function to remove the last input element from the calculation expression.
            }
            else if (e.Key == Key.Delete) // In case the key is delete:
            {
                Clear(); // Execute the 'Clear' function to erase the calculation expression field and result.
            }
        }

        
        // Method for clicking the backspace button `⌫` with the mouse:
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            RemoveLastCharacter(); // Execute the 'RemoveLastCharacter' function to remove the last input element from the calculation expression.
        }


        // Method to add button and keyboard input to the calculation expression:
        private void AddToExpression()
        {
            string operators = ".+-*/"; // String used to check if the input is an operator. Includes the decimal point for checking purposes.

            // Once the expression reaches 50 characters, further input is ignored. Backspace,
            // clear and evaluation keep working.
            if (expression.Length < 50) // In case the calculation expression has fewer than 50 elements (maximum expression size possible):
            {
                #region CHECKING INPUT AGAINST THE LAST CHARACTER INSERTED TO AVOID ERRORS IN THE CALCULATION:

                // The buttons show the display symbols × and ÷, but the expression must hold * and
                // /, which are the only operators Parser recognises.
                if (input.Equals("×")) // In case the input is a visual multiplication symbol:
                {
                    input = "*"; // Turning it into a viable multiplication symbol for the calculator.
                }

                if (input.Equals("÷")) // In case the input is a visual division symbol:
                {
                    input = "/"; // Turning it into a viable division symbol for the calculator.
                }

                // "2(" is stored as "2*(" because Parser has no implicit multiplication. For
                // example, 2(3) evaluates to 6, and so does 2.(3).
                if (input.Equals("(") && (char.IsDigit(lastChar) || lastChar == '.')) // In case the input is an opening parentheses and the last character is a digit or a decimal point:
                {
                    input = "*" + input; // Turning it into an implicit multiplication.
                }

                if (input.Equals("(") && lastChar == ')') // In case the input is an opening parentheses and the last character is a closing parentheses:
                {
                    input = "*" + input; // Turning it into an implicit multiplication.
                }

                // input[0] requires input to be non-empty. Every path that reaches here has at
                // least one character, either from the button content or from the TextInput text.
                if (char.IsDigit(input[0]) && lastChar == ')') // In case the input is a digit and the last character is a closing parentheses:
                {
                    input = "*" + input; // Turning it into an implicit multiplication.
                }

                // A decimal point straight after ')' would join the next digits into a number with
                // no operator in front, so it is dropped.
                if (input.Equals(".") && lastChar == ')') // In case the input is a decimal point and the last character is a closing parentheses:
                {
                    input = ""; // Erasing the new character.
                }

                // A second decimal point in the number being typed would make it invalid, so it is
                // dropped as well.
                if (input.Equals(".") && char.IsDigit(lastChar) && expression.Split('+', '-', '*', '/', '(', ')').Last().Contains('.')) // In case the input is a decimal point and the current number already has one:
                {
                    input = ""; // Erasing the new character.
                }

                // A ')' straight after an operator would leave that operator with no right operand,
                // so a 0 is put in front, as Parse does for a trailing operator.
                if (input.Equals(")") && "+-*/".Contains(lastChar)) // In case the input is a closing parentheses and the last character is an operator:
                {
                    input = "0" + input; // Adding 0 before the closing parentheses.
                }

                #endregion
                #region IN CASE THE INPUT IS AN OPERATOR:

                // A '.' that follows an operator, a '(' or an empty expression also reaches this
                // branch. It falls to the else case, which puts a "0" in front, so "(" followed by
                // "." becomes "(0.".
                if (operators.Contains(input) && !char.IsDigit(lastChar) && lastChar != ')') // In case the input is an operator and the last character isn't a digit or a closing parentheses:
                {
                    #region FIRST CHECK FOR REPEATED INPUTS (ERASE OR CHANGE THE LAST CHARACTER DEPENDING ON THE NEW INPUT):

                    // A typed '*' after '-' is not covered by the pairs below. It reaches the else
                    // case and becomes "-0*", which keeps an operand on each side.
                    if (input.Equals("+") && (lastChar == '+')) // In case the new input is a `+` and the last character is a `+` as well...
                    {
                        input = ""; // The new character `+` is cleared, as it would generate an operation error.
                    }
                    else if (input.Equals("-") && (lastChar == '-')) // In case the new input is a `-` and the last character is a `-` as well...
                    {
                        // RemoveLastCharacter changes lastChar and the expression before input is
                        // appended, so the replacement operator takes the place of the old one.
                        RemoveLastCharacter(); // The last character is removed, as `--` can be translated into a `+`.
                        input = "+"; // The new character `-` is replaced by a `+`.
                    }
                    else if (input.Equals("-") && (lastChar == '+')) // In case the new input is a `-` and the last character is a `+`...
                    {
                        RemoveLastCharacter(); // The last character is removed, as `+-` can be eliminated for the `-` can be used by itself.
                        input = "-"; // The new character `-` is conserved, so it can be used as the new character.
                    }
                    else if (input.Equals("+") && (lastChar == '-')) // In case the new input is a `+` and the last character is a `-`...
                    {
                        RemoveLastCharacter(); // The last character is removed, as `-+` can be eliminated for the `+` can be used by itself.
                        input = "-"; // The new character `+` is replaced by a `-`.
                    }
                    else if (input.Equals("*") && (lastChar == '*')) // In case the new input is a `*` and the last character is a `*` as well...
                    {
                        input = ""; // The new character `*` is cleared, as it would generate an operation error.
                    }
                    else if (input.Equals("/") && (lastChar == '/')) // In case the new input is a `/` and the last character is a `/` as well...
                    {
                        input = ""; // The new character `/` is cleared, as it would generate an operation error.
                    }
                    else if (input.Equals(".") && (lastChar == '.')) // In case the new input is a `.` and the last character is a `.` as well...
                    {
                        input = ""; // The new character `.` is cleared, as a number holds only one decimal point.
                    }
                    else if (input.Equals("*") && (lastChar == '/')) // In case the new input is a `*` and the last character is a `/`...
                    {
                        RemoveLastCharacter(); // The last character is removed, as `/*` can be eliminated for the `*` can be used by itself.
                        input = "*"; // The new character `*` is conserved, so it can be used as the new character.
                    }
                    else if (input.Equals("/") && (lastChar == '*')) // In case the new input is a `/` and the last character is a `*`...
                    {
                        RemoveLastCharacter(); // The last character is removed, as `*/` can be eliminated for the `/` can be used by itself.
                        input = "/"; // The new character `/` is conserved, so it can be used as the new character.
                    }
                    else if (input.Equals("-") && (lastChar == '*' || lastChar == '/')) // In case the new input is a `-` and the last character is a `*` or a `/`...
                    {
                        input = "-"; // The new character `-` is conserved as the sign of the next number, as Parser reads 5*-3 as 5 times -3.
                    }
                    else // In case a new operator (as the last check for valid operator input) is pressed while the last character input is invalid:
                    {
                        // Putting a 0 in front gives a leading operator a left operand. For
                        // example, "-5" is stored as "0-5", and "(" followed by "*" becomes "(0*".
                        input = "0" + input; // Adding 0 before the new operator, so the current calculation expression stays valid.
                    }

                    #endregion
                }

                #endregion

                expression += input; // Adding the new character to the calculation expression.

                UpdateExpression(); // Update the calculation expression of the window.

                // input can be empty when a repeated operator, a '.' after ')' or a second '.' in a
                // number was discarded. In that case lastChar keeps the character that the
                // expression still ends with.
                if (input.Length > 0)
                {
                    lastChar = input[input.Length - 1];
                }
            }
        }


        // Method to parse the current calculation expression and show the result:
        private void Parse()
        {
            if (expression.Length > 0) // In case the expression has more than 0 characters, meaning it is not empty:
            {
                // A trailing operator would leave Parser with no right operand, so a 0 is
                // appended. For example, "5*" is evaluated as "5*0".
                if (lastChar == '+' || lastChar == '-' || lastChar == '*' || lastChar == '/') // In case the user reaches "Enter" or "=" with the last character being an operator:
                {
                    expression += "0"; // Adding a trailing 0 to keep the expression valid.
                    lastChar = '0'; // Updating the last character, as the expression now ends with the 0.
                    UpdateExpression(); // Update the calculation expression of the window.
                }

                Parser parser = new(); // Initializing a Parser object to calculate the current calculation expression.
                double resParsed = parser.Parse(expression); // Calling the parser to calculate the calculation expression.
                // The "N" format rounds the three-decimal value from Parser to two decimals and
                // adds group separators, both using the current culture. For example, 1234.5678 is
                // shown as 1,234.57 under an English culture.
                result = resParsed.ToString("N"); // Outputting the result in number format, with group separators and two decimal places.
                UpdateResult(); // Update the result of the calculation on the window.

                // When the parentheses are unbalanced, Parser returns 0, so "0.00" is shown
                // together with the message.
                if (parser.message != "") // In case the parser found any messages:
                {
                    Message.Text = parser.message; // Update the 'Message' to show it the user.
                }
                else
                {
                    Message.Text = MSG_CLEAR; // Otherwise receiving a clear message, to show the result.
                }
            }
        }
        
        
        // Method to remove the last character from the calculation expression:
        private void RemoveLastCharacter()
        {
            if(expression.Length > 0) // In case the expression has more than 0 characters, meaning it is not empty:
            {
                expression = expression.Remove(expression.Length - 1); // Removing the last character from the calculation expression.

                if (expression.Length > 0) // In case the expression has more than 0 characters, meaning it is not empty:
                {
                    // lastChar is taken from the stored expression, which holds '*' and '/', so
                    // the operator rules in AddToExpression still match after a deletion.
                    lastChar = expression[expression.Length - 1]; // Updating the last character of the calculation expression.
                }
                else // In case the expression has no characters, meaning it is empty:
                {
                    lastChar = '\0'; // Clear `lastChar`, as there is no more data.
                }
                UpdateExpression(); // Update the calculation expression of the window.
            }
            // The message is cleared even when the expression was already empty.
            Message.Text = MSG_CLEAR; // Clearing any error messages, as there may be a completely new expression.
        }


        // Method to clear the calculation expression and result:
        private void Clear()
        {
            // Resetting the 'expression' and 'result' strings:
            expression = "";
            // The result is reset to the text "0" here, which differs from the "N" format used
            // after an evaluation.
            result = "0";

            // Clearing the last character added to the calculation expression:
            lastChar = '\0';

            UpdateExpression(); // Update the calculation expression of the window.
            UpdateResult(); // Update the calculation result of the window.
            Message.Text = MSG_CLEAR; // Clearing any error messages, as there may be a completely new expression.
        }
        

        // Method to update the calculation expression on the window:
        private void UpdateExpression()
        {
            ReplaceCharacters(); // Called to replace the characters of the calculation expression *for viewing purposes only.
            // Only the display copy uses × and ÷. The expression itself keeps * and / for Parser
            // and for the lastChar checks.
            Expression.Text = dispExpression; // Updating the calculation expression of the window, without updating its content, so the calculations remain the same.
            Expression_ScrollViewer.ScrollToRightEnd(); // Scrolling right to continue viewing the calculation expression (when it is full).
        }


        // Method to update the calculation result on the window:
        private void UpdateResult()
        {
            Result.Text = result; // Updating the calculation result of the window.
            Result_ScrollViewer.ScrollToRightEnd(); // Scrolling right to continue viewing the calculation result (when it is full).
        }


        // Method to replace the operators with their visual counterparts, for viewing purposes only:
        private void ReplaceCharacters()
        {
            char[] tempStr = expression.ToCharArray(); // Store the calculation expression in a character array to replace individual characters.

            for (int n = 0; n < tempStr.Length; n++) // For each element of the character array:
            {
                if (tempStr[n] == '*') // In case the element is a `*`.
                {
                    tempStr[n] = '×'; // Replace it with a `×`.
                }

                if (tempStr[n] == '/') // In case the element is a `/`.
                {
                    tempStr[n] = '÷'; // Replace it with a `÷`.
                }
            }

            // ReplaceCharacters writes only to dispExpression and never to expression, so what is
            // evaluated never contains × or ÷.
            dispExpression = new String(tempStr); // Store it in the display string for the same reason.
        }
    }
}
