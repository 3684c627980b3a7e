/*
 * Turns a calculator input string into a flat list of items (numbers, operators, constants,
 * functions and nested bracketed expressions) and computes that list as a double. Parsing walks
 * the characters with TokenReader. It recurses on '(' and returns on ')'. Each number gets the
 * priority of the operator before it, raised to that of the operator after it when that is higher.
 * Evaluation walks the list with ItemReader from left to right, and when an operand outranks the
 * operator before it, the higher-priority run is gathered and evaluated first. Function.angleMode
 * is static and shared by every Function, so it decides how sin and cos read their arguments at
 * evaluation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.Extensions.Taschenrechner.Logic.CaldaVia {
	public class Expression : IExpressionItem {

		/// <summary>
		/// Character cursor over the input; tokenValue keeps the whole text so Parse can check it
		/// for "e^x".
		/// </summary>
		internal class TokenReader {
			private string _value;
			private int _tokenIndex;
            public string tokenValue;

			public TokenReader(string value) {
				_value = value;
                tokenValue = value;
			}

			public bool HasToken {
				// The index can pass the end, because GetNextToken increments even when it returns
				// the padding space.
				get { return _tokenIndex < _value.Length; }
			}

            public string GetTokenValue()
            {
                return tokenValue;
            }

            public char GetNextToken() {
				// Past the end a space is returned, so Parse's three-character look-ahead near the
				// end sees spaces, which Parse skips.
				char result = _tokenIndex < _value.Length ? _value[_tokenIndex] : ' ';
				_tokenIndex++;
				return result;
			}

            public char GetPreviousToken()
            {
                _tokenIndex--;
                return _tokenIndex < _value.Length ? _value[_tokenIndex] : ' ';
            }
        }

		/// <summary>
		/// Index cursor over a parsed item list; Back followed by GetCurrentItem lets the evaluator
		/// re-read the operand it just took.
		/// </summary>
		internal class ItemReader {
			private IEnumerable<IExpressionItem> _items;
			private int _itemIndex;

			public ItemReader(IEnumerable<IExpressionItem> items) {
				_items = items;
			}

            public void Back()
            {
                _itemIndex--;
            }

            public bool HasItems {
				get { return _itemIndex < _items.Count(); }
			}

			public IExpressionItem GetNextItem() {
				IExpressionItem result = _itemIndex < _items.Count() ? _items.ElementAt(_itemIndex) : null;
				_itemIndex++;
				return result;
			}

            public IExpressionItem GetCurrentItem()
            {
                return _itemIndex < _items.Count() ? _items.ElementAt(_itemIndex) : null;
            }
        }

		internal class Operator : IExpressionItem {
			public const char MINUS = '-';
			public const char PLUS = '+';
			public const char GETEILT = '/';
			/// <summary>
			/// MAL is '×', which is why the string constructor maps '*' onto it.
			/// </summary>
			public const char MAL = '×';
            public const char POW = '^';

            public Operator(char value, int priority) {
				Value = value;
				Priority = priority;
			}

			public char Value {get;set;}
            public int Priority { get; set; }

            public static bool IsOperatorToken(char operatorToken) {
				return operatorToken == MINUS || operatorToken == PLUS || operatorToken == GETEILT || operatorToken == MAL || operatorToken == POW;
			}

            /// <summary>
            /// Plus and minus rank 1, times and divide 2, power 3, anything else 0.
            /// </summary>
            public static int GetPriority(char operatorToken)
            {
                if(operatorToken == PLUS || operatorToken == MINUS)
                {
                    return 1;
                }
                else if(operatorToken == MAL || operatorToken == GETEILT)
                {
                    return 2;
                }
                else if(operatorToken == POW)
                {
                    return 3;
                }
                else
                {
                    return 0;
                }
            }

            public double Evaluate() {
				// Evaluate(ItemReader) reads only an operator's Value and Priority and does not
				// call this.
				throw new NotSupportedException();
			}
		}

		internal class Number : IExpressionItem {
            public string Value { get; set; }
            public int Priority { get; set; }

            public static string KommaToken
            {
                get
                {
                    //Liefert das aktuelle Dezimaltrennzeichen:
                    return (0.1).ToString().Substring(1, 1);
                }
            }

            public static bool IsNumberToken(char token)
            {
                return "0123456789".Contains(token.ToString()) || token.ToString() == KommaToken;
            }

            public double Evaluate()
            {
                return Convert.ToDouble(Value);
            }
        }

        internal class Function : IExpressionItem
        {

            /// <summary>
            /// Shared by all functions: "rad" passes sin and cos arguments unchanged, and any other
            /// value, null included, converts them in CheckRad.
            /// </summary>
            public static string angleMode;

            public Function(string name, IExpressionItem parameter, int priority)
            {
                Name = name;
                Parameter = parameter;
                Priority = priority;
            }

            public string Name { get; set; }
            public IExpressionItem Parameter { get; set; }
            public int Priority { get; set; }

            public double Evaluate()
            {
                switch (Name)
                {
                    case "sin":
                        return Math.Sin(CheckRad());
                    case "cos":
                        return Math.Cos(CheckRad());
                    case "ln":
                        return Math.Log(Parameter.Evaluate());
                    case "log":
                        return Math.Log10(Parameter.Evaluate());
                    // "Ehx" is the name Parse builds from "e^x" by rewriting 'e' to 'E' and '^' to
                    // 'h', so "e^x(2)" computes Math.Exp(2).
                    case "Ehx":
                        return Math.Exp(Parameter.Evaluate());
                    case "√":
                        return Math.Sqrt(Parameter.Evaluate());
                    default:
                        throw new NotSupportedException("Die Funktion '" + Name + "' wird nicht unterstützt");
                }
            }

            private double CheckRad()
            {
                var value = Parameter.Evaluate();
                if ( angleMode == "rad" )
                {
                    return value;
                }
                else
                {
                    // 180 × 0.017453292519943295 ≈ 3.14159, so sin(90) gives 1 in any mode other
                    // than "rad".
                    return 0.017453292519943295 * value;
                }
            }
        }

        internal class Constant : IExpressionItem
        {

            public Constant(string name)
            {
                Name = name;
            }

            /// <summary>
            /// Parse uses this overload for the single characters e and π; multi-letter names such
            /// as "Pi" arrive through the string overload.
            /// </summary>
            public Constant(char name)
            {
                Name = name.ToString();
            }

            public string Name { get; set; }
            public int Priority { get; set; }

            public static bool IsConstanteToken(char a)
            {
                if (a == 'e')
                {
                    return true;
                }else if(a == 'π')
                {
                    return true;
                }else
                {
                    return false;
                }
            }

            public double Evaluate()
            {
                switch (Name)
                {
                    // "Pi" comes from letters Parse has collected and flushed as a Constant before
                    // an operator.
                    case "π":
                    case "Pi":
                        return Math.PI;
                    case "e":
                        return Math.E;
                    default:
                        throw new NotSupportedException("Die Konstante '" + Name + "' wird nicht unterstützt");
                }
            }
        }

		public Expression() {
			Items = new List<IExpressionItem>();
		}

        /// <summary>
        /// Maps '*' and '÷' onto the characters Operator recognises, then parses straight into this
        /// instance.
        /// </summary>
        public Expression(string value) : this() {
            value = value.Replace('*', '×');
            value = value.Replace('÷', '/');
            Parse(new TokenReader(value), this);
        }

        public List<IExpressionItem> Items { get; set; }
        public int Priority { get; set; }

        //Nun parsen:
        private void Parse(TokenReader reader, Expression parent ) {
			string currFunktion = "";
			string currConstante = "";
			int currPriority = 1;

            while ( reader.HasToken) { 
				var token = reader.GetNextToken();
				var nextToken = reader.GetNextToken();
				var thirdToken = reader.GetNextToken();
				// Three reads and two steps back leave the cursor one character further on, giving
				// a two-character look-ahead.
				reader.GetPreviousToken();
				reader.GetPreviousToken();

				//e^x als Funktion erkennen
				if (reader.GetTokenValue().Contains("e^x")) {
					if (token == 'e' && nextToken == '^' && thirdToken == 'x') {
						token = 'E';
					} else if (token == '^' && nextToken == 'x') {
						token = 'h';
					}
				}

				//Funktion suchen
				if ( token == '(' ) {
					if (currConstante != "")
					{
						currFunktion = currConstante;
						currConstante = "";
					}
					// The sub-expression takes the current operator priority so the evaluator
					// ranks it like any operand; the recursive call returns at the matching ')'.
					var subExpression = new Expression() { Priority = currPriority };
					Parse(reader, subExpression);
					if ( currFunktion.Length > 0) {
						parent.Items.Add(new Function(currFunktion, subExpression,currPriority));
						currFunktion = "";
					} else {
						parent.Items.Add(subExpression);
					}
				}
				//Ende Funktion prüfen
				else if ( token == ')') {
					break;
				}
				//Nummer?
				else if (Number.IsNumberToken(token) && currConstante == "") {
					// Digits extend the preceding Number, so "12" becomes one Number; after any
					// other item a new Number is started.
					if ((parent.Items.LastOrDefault() is Number) == false)
					{
						parent.Items.Add(new Number() { Priority=currPriority});
					}

					((Number)parent.Items.Last()).Value += token;
				}
				//Konstante?
				else if  (Constant.IsConstanteToken(token)) {
					parent.Items.Add(new Constant(token));
				}
				//Operator?
				else if (Operator.IsOperatorToken(token))
				{
                    if (currConstante != "")
                    {
                        parent.Items.Add(new Constant(currConstante));
                        currConstante = "";
                    }
                    currPriority = Operator.GetPriority(token);
                    // Raising the previous operand to this operator's priority: in "2+3×4" the 3
                    // gets priority 2, which lets the evaluator group 3×4.
                    if ( parent.Items.Count > 0 && currPriority > parent.Items.LastOrDefault().Priority)
                    {
                        parent.Items.LastOrDefault().Priority = currPriority;
                    }
                    parent.Items.Add(new Operator(token,currPriority));
                }
                //Funktion?
                else if ( token != ' ')
				{
                    currConstante += token;
				}
			}
        }
		
		public double Evaluate() {
			// An empty list or one ending in an operator is rejected; a single item is evaluated
			// directly without the operator loop.
			return Items.Count == 0 || Items.LastOrDefault() is Operator 
				? throw new ArgumentException("Ungültiger Ausdruck") 
				: Items.Count == 1 ? Items.First().Evaluate()
					: Evaluate(new ItemReader(Items));
		}

		private static double Evaluate(ItemReader reader) {
			var operator_ = (Operator)null;
			// The result starts at 0, so a leading operator acts on zero: "-5" gives 0 - 5 = -5.
			var result = 0.0;
            int? lastPriority = null;

			while (reader.HasItems) {
				var item = reader.GetNextItem();
				if ( item is Operator) {
					operator_ = item as Operator;
				}
				else {
					if ( operator_== null ) {
						result = item.Evaluate();

                    }
                    else {
						double nextNummber;
                        // When an operand has a higher priority than the item before it, steps
                        // back and evaluates the items up to the next operator of no higher priority
                        // than the one before it as a nested run, so in "2+3×4" the "3×4" is
                        // computed before adding, giving 14.
                        if (lastPriority.HasValue && item.Priority > lastPriority.GetValueOrDefault())
                        {
							reader.Back();
							var run = new List<IExpressionItem>();
							// Takes the operand and the items after it up to an operator that does
							// not outrank the current one; in "2+3×4-1" the run is 3×4, which
							// stops at '-', and the result is 14 - 1 = 13.
							while (reader.HasItems && !(reader.GetCurrentItem() is Operator && reader.GetCurrentItem().Priority <= operator_.Priority))
								run.Add(reader.GetNextItem());
							nextNummber = Evaluate(new ItemReader(run));
						}else
                        {
							nextNummber = item.Evaluate();
						}
						
						// Operators are applied strictly left to right to the running result;
						// precedence comes only from the run grouping above.
						if (operator_.Value== Operator.PLUS )
							result += nextNummber;
						if (operator_.Value== Operator.MINUS )
							result -= nextNummber;
						if (operator_.Value== Operator.MAL )
							result *= nextNummber;
						if (operator_.Value== Operator.GETEILT)
							result /= nextNummber;
						if ( operator_.Value == Operator.POW)
							result = Math.Pow(result, nextNummber);
					}
				}
                // This is set for operators too, so each operand is compared with the operator
                // just before it.
                lastPriority = item.Priority;
			}

			return result;
		}
	}
}
