namespace AleProjects.AleLexer.AleParser {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    
    /// <summary>
    /// An operator of the operation set.
    /// </summary>
    internal class AleOperation {
        
        /// <summary>
        /// The operator as written; for "?:" and "[ ]" the first part.
        /// </summary>
        public string Text;
        
        /// <summary>
        /// The closing part: ":" of "?:", "]" of "[ ]".
        /// </summary>
        public string EndText;
        
        /// <summary>
        /// Higher binds tighter.
        /// </summary>
        public int Precedence;
        
        /// <summary>
        /// 1: prefix unary, 2: binary, 3: ternary; element access takes the operand and its indexes.
        /// </summary>
        public int ParamsCount;
        
        public bool Lazy;
        
        public AleOperationType OperationType;
        
        public EvaluateOperation Evaluator;
    }
    
    /// <summary>
    /// Parses Text into an AleTerm tree by precedence climbing over the operation set chosen by
    /// InitOperations.
    /// </summary>
    public class AleExpressionParser : AleTokenizer {
        
        public const int OPERATIONS_CLIKESET = 2;
        
        /// <summary>
        /// Stands for ':' in qualified names (the caller writes it in their place, since ':' is
        /// part of the "?:" operator).
        /// </summary>
        private const char QualifierJoin = '\u3002';
        
        private List<AleOperation> operations = new List<AleOperation>();
        
        private List<AleToken> tokens;
        
        private int pos;
        
        /// <summary>
        /// Selects the operation set (only the C-like set, OPERATIONS_CLIKESET) and the extra
        /// name characters: qualifiedNames lets names hold the qualifier join '。' (written for
        /// ':'), dottedNames lets them hold '.' (so "a.b" is one name, not member access).
        /// </summary>
        public void InitOperations(int set, bool qualifiedNames, bool dottedNames) {
            if (set != OPERATIONS_CLIKESET) throw new NotSupportedException("Operation set " + set + " is not supported.");
            
            this.ExtraNameChars = (qualifiedNames ? QualifierJoin.ToString() : string.Empty) + (dottedNames ? "." : string.Empty);
            this.operations = new List<AleOperation> {
                Op("?", 1, 3, Conditional, ":", true),
                Op("||", 2, 2, LogicalOr, null, true),
                Op("&&", 3, 2, LogicalAnd, null, true),
                Op("|", 4, 2, (a, b) => Bitwise(a, b, (x, y) => x | y, (x, y) => x | y)),
                Op("^", 5, 2, (a, b) => Bitwise(a, b, (x, y) => x ^ y, (x, y) => x ^ y)),
                Op("&", 6, 2, (a, b) => Bitwise(a, b, (x, y) => x & y, (x, y) => x & y)),
                Op("==", 7, 2, (a, b) => Equal(a, b)),
                Op("!=", 7, 2, (a, b) => Not(Equal(a, b))),
                Op("<", 8, 2, (a, b) => Compare(a, b, c => c < 0)),
                Op(">", 8, 2, (a, b) => Compare(a, b, c => c > 0)),
                Op("<=", 8, 2, (a, b) => Compare(a, b, c => c <= 0)),
                Op(">=", 8, 2, (a, b) => Compare(a, b, c => c >= 0)),
                Op("<<", 9, 2, (a, b) => Shift(a, b, true)),
                Op(">>", 9, 2, (a, b) => Shift(a, b, false)),
                Op("+", 10, 2, (a, b) => Arithmetic(a, b, (x, y) => x + y, (x, y) => x + y)),
                Op("-", 10, 2, (a, b) => Arithmetic(a, b, (x, y) => x - y, (x, y) => x - y)),
                Op("*", 11, 2, (a, b) => Arithmetic(a, b, (x, y) => x * y, (x, y) => x * y)),
                Op("/", 11, 2, (a, b) => Arithmetic(a, b, (x, y) => x / y, (x, y) => x / y)),
                Op("%", 11, 2, (a, b) => Arithmetic(a, b, (x, y) => x % y, (x, y) => x % y)),
                Op("-", 12, 1, (a, b) => Arithmetic(0, a, (x, y) => x - y, (x, y) => x - y)),
                Op("+", 12, 1, (a, b) => Arithmetic(0, a, (x, y) => x + y, (x, y) => x + y)),
                Op("!", 12, 1, (a, b) => Not(Truth(a))),
                Op("~", 12, 1, (a, b) => Bitwise(a, -1, (x, y) => x ^ y, null)),
                new AleOperation { Text = "[", EndText = "]", Precedence = 13, Lazy = true, OperationType = AleOperationType.ElementAccess, Evaluator = ElementAccess },
            };
            // '[' is read as a bracket, not an operator symbol.
            this.OperatorSymbols = this.operations.Where(o => o.OperationType != AleOperationType.ElementAccess).Select(o => o.Text).Concat(new[] { ":", "," }).Distinct().ToList();
        }
        
        /// <summary>
        /// Parses the given tokens, or Text when tokens is null. Returns null on a syntax error.
        /// </summary>
        public AleTerm Parse(List<AleToken> tokens = null) {
            this.tokens = tokens ?? this.Tokenize();
            this.pos = 0;
            AleTerm term = this.ParseExpression(0);
            if (term == null || this.tokens[this.pos].TokenType != AleTokenType.NullToken) return null;
            return term;
        }
        
        private AleToken Next { get { return this.tokens[this.pos]; } }
        
        private bool IsNext(AleTokenType type, string text) {
            return this.Next.TokenType == type && this.Next.Text == text;
        }
        
        /// <summary>
        /// Binary and ternary operations of at least minPrecedence, left to right ("?:" right
        /// to left).
        /// </summary>
        private AleTerm ParseExpression(int minPrecedence) {
            AleTerm left = this.ParseOperand();
            while (left != null && this.Next.TokenType == AleTokenType.Operator) {
                var op = this.operations.FirstOrDefault(o => o.Text == this.Next.Text && o.ParamsCount >= 2 && o.Precedence >= minPrecedence);
                if (op == null) break;
                this.pos++;
                var term = new AleTerm { TermType = AleTermType.Operation, Operation = op };
                term.Operands.Add(left);
                if (op.ParamsCount == 3) {
                    term.Operands.Add(this.ParseExpression(0));
                    if (!this.IsNext(AleTokenType.Operator, op.EndText)) return null;
                    this.pos++;
                    term.Operands.Add(this.ParseExpression(op.Precedence));
                }
                else {
                    term.Operands.Add(this.ParseExpression(op.Precedence + 1));
                }
                if (term.Operands.Contains(null)) return null;
                left = term;
            }
            return left;
        }
        
        /// <summary>
        /// A constant, a name, a parenthesized expression or a prefix operation, followed by any
        /// element accesses.
        /// </summary>
        private AleTerm ParseOperand() {
            AleToken token = this.Next;
            AleTerm term = null;
            switch (token.TokenType) {
                case AleTokenType.DecimalNumber:
                case AleTokenType.FloatNumber:
                case AleTokenType.HexNumber:
                case AleTokenType.TextAtom:
                    this.pos++;
                    term = new AleTerm { TermType = AleTermType.Atom, Value = token.Value };
                    break;
                
                case AleTokenType.Variable:
                    this.pos++;
                    term = new AleTerm { TermType = AleTermType.Variable, Name = token.Text };
                    break;
                
                case AleTokenType.Parentheses:
                    if (token.Text != "(") return null;
                    this.pos++;
                    term = this.ParseExpression(0);
                    if (term == null || !this.IsNext(AleTokenType.Parentheses, ")")) return null;
                    this.pos++;
                    break;
                
                case AleTokenType.Operator:
                    var op = this.operations.FirstOrDefault(o => o.Text == token.Text && o.ParamsCount == 1);
                    if (op == null) return null;
                    this.pos++;
                    AleTerm operand = this.ParseOperand();
                    if (operand == null) return null;
                    term = new AleTerm { TermType = AleTermType.Operation, Operation = op };
                    term.Operands.Add(operand);
                    return term;
                
                default:
                    return null;
            }
            
            AleOperation access;
            while (this.Next.TokenType == AleTokenType.Brackets && (access = this.operations.FirstOrDefault(o => o.Text == this.Next.Text && o.OperationType == AleOperationType.ElementAccess)) != null) {
                this.pos++;
                var accessTerm = new AleTerm { TermType = AleTermType.Operation, Operation = access };
                accessTerm.Operands.Add(term);
                do {
                    if (accessTerm.Operands.Count > 1) this.pos++;
                    AleTerm index = this.ParseExpression(0);
                    if (index == null) return null;
                    accessTerm.Operands.Add(index);
                } while (this.IsNext(AleTokenType.Operator, ","));
                if (!this.IsNext(AleTokenType.Brackets, access.EndText)) return null;
                this.pos++;
                term = accessTerm;
            }
            return term;
        }
        
        private static AleOperation Op(string text, int precedence, int paramsCount, Func<object, object, object> evaluate) {
            return Op(text, precedence, paramsCount, (AleTerm term, ref OperationEvalParameters p, ref AleTermResult result) => {
                result.Value = evaluate(p.FirstParam, p.SecondParam);
                return result.Value != null;
            }, null, false);
        }
        
        private static AleOperation Op(string text, int precedence, int paramsCount, EvaluateOperation evaluator, string endText, bool lazy) {
            return new AleOperation { Text = text, EndText = endText, Precedence = precedence, ParamsCount = paramsCount, Lazy = lazy, OperationType = AleOperationType.Evaluation, Evaluator = evaluator };
        }
        
        // Operand values: int and long are integers (int op int stays int, with long it is long),
        // double, float and decimal are taken as double. A null return means the operation does
        // not take these operands.
        
        private static bool IsInteger(object v) {
            return v is int || v is long;
        }
        
        private static bool IsNumber(object v) {
            return IsInteger(v) || v is double || v is float || v is decimal;
        }
        
        private static object Integer(object a, object b, long value) {
            return (a is int && b is int) ? (object)(int)value : value;
        }
        
        private static object Arithmetic(object a, object b, Func<long, long, long> integer, Func<double, double, double> real) {
            if (IsInteger(a) && IsInteger(b)) return Integer(a, b, integer(Convert.ToInt64(a), Convert.ToInt64(b)));
            if (IsNumber(a) && IsNumber(b)) return real(Convert.ToDouble(a), Convert.ToDouble(b));
            return null;
        }
        
        private static object Bitwise(object a, object b, Func<long, long, long> integer, Func<bool, bool, bool> logical) {
            if (IsInteger(a) && IsInteger(b)) return Integer(a, b, integer(Convert.ToInt64(a), Convert.ToInt64(b)));
            if (a is bool && b is bool && logical != null) return logical((bool)a, (bool)b);
            return null;
        }
        
        private static object Shift(object a, object b, bool left) {
            if (!IsInteger(a) || !IsInteger(b)) return null;
            int count = Convert.ToInt32(b);
            if (a is int) return left ? (int)a << count : (int)a >> count;
            return left ? (long)a << count : (long)a >> count;
        }
        
        private static object Equal(object a, object b) {
            if (IsInteger(a) && IsInteger(b)) return Convert.ToInt64(a) == Convert.ToInt64(b);
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
            return object.Equals(a, b);
        }
        
        private static object Compare(object a, object b, Func<int, bool> test) {
            if (IsInteger(a) && IsInteger(b)) return test(Convert.ToInt64(a).CompareTo(Convert.ToInt64(b)));
            if (IsNumber(a) && IsNumber(b)) return test(Convert.ToDouble(a).CompareTo(Convert.ToDouble(b)));
            return null;
        }
        
        /// <summary>
        /// A bool, or a number taken as true when not zero; null for other values.
        /// </summary>
        private static object Truth(object v) {
            if (v is bool) return v;
            if (IsNumber(v)) return Convert.ToDouble(v) != 0;
            return null;
        }
        
        private static object Not(object v) {
            return (v is bool) ? (object)!(bool)v : null;
        }
        
        private static bool LogicalAnd(AleTerm term, ref OperationEvalParameters parameters, ref AleTermResult result) {
            return Logical(term, ref parameters, ref result, false);
        }
        
        private static bool LogicalOr(AleTerm term, ref OperationEvalParameters parameters, ref AleTermResult result) {
            return Logical(term, ref parameters, ref result, true);
        }
        
        /// <summary>
        /// a && b, a || b: b is evaluated only when a does not decide the result.
        /// </summary>
        private static bool Logical(AleTerm term, ref OperationEvalParameters parameters, ref AleTermResult result, bool decidingValue) {
            object value;
            for (int i = 0; i < 2; i++) {
                if (!term.EvaluateOperand(i, ref parameters, out value) || (value = Truth(value)) == null) return false;
                result.Value = value;
                if ((bool)value == decidingValue) break;
            }
            return true;
        }
        
        /// <summary>
        /// c ? a : b evaluates only the chosen branch.
        /// </summary>
        private static bool Conditional(AleTerm term, ref OperationEvalParameters parameters, ref AleTermResult result) {
            object value;
            if (!term.EvaluateOperand(0, ref parameters, out value) || (value = Truth(value)) == null) return false;
            if (!term.EvaluateOperand((bool)value ? 1 : 2, ref parameters, out value)) return false;
            result.Value = value;
            return true;
        }
        
        /// <summary>
        /// x[i, ...]: x and the indexes are evaluated in order, then handed to userEvaluate.
        /// </summary>
        private static bool ElementAccess(AleTerm term, ref OperationEvalParameters parameters, ref AleTermResult result) {
            object instance;
            if (!term.EvaluateOperand(0, ref parameters, out instance)) return false;
            var indexes = new List<object>();
            for (int i = 1; i < term.Operands.Count; i++) {
                object value;
                if (!term.EvaluateOperand(i, ref parameters, out value)) return false;
                indexes.Add(value);
            }
            if (parameters.userEvaluate == null) return false;
            var e = new AleTermEvaluateArgs { Instance = instance, Indexes = indexes };
            parameters.userEvaluate(term, e);
            result.Value = e.Result;
            return result.Value != null;
        }
    }
}
