namespace AleProjects.AleLexer.AleParser {
    using System;
    using System.Collections.Generic;
    
    
    public struct AleTermResult {
        
        /// <summary>
        /// Null when the term could not be evaluated.
        /// </summary>
        public object Value;
    }
    
    /// <summary>
    /// Passed to TermEvaluate for what the parser can't evaluate itself: a name (Instance null,
    /// Name set) or an element access x[i, ...] (Instance the value of x, Name null, Indexes the
    /// evaluated indexes). The callback sets Result.
    /// </summary>
    public class AleTermEvaluateArgs : EventArgs {
        
        public string Name;
        
        public object Instance;
        
        public List<object> Indexes;
        
        public object Result;
    }
    
    /// <summary>
    /// Argument of TermAssign. The operation set has no assignment, so it is never raised.
    /// </summary>
    public class AleTermAssignArgs : EventArgs {
    }
    
    /// <summary>
    /// A node of a parsed expression: a constant (Atom), a name (Variable) or an operation on
    /// the operand terms.
    /// </summary>
    public class AleTerm {
        
        internal AleTermType TermType;
        
        /// <summary>
        /// The constant of an Atom.
        /// </summary>
        internal object Value;
        
        /// <summary>
        /// The name of a Variable.
        /// </summary>
        internal string Name;
        
        internal AleOperation Operation;
        
        internal List<AleTerm> Operands = new List<AleTerm>();
        
        /// <summary>
        /// Evaluates the term. Names, and element access, are handed to userEvaluate. Returns
        /// false, with result.Value null, when the term could not be evaluated (an unresolved
        /// name, or operand types the operation does not take).
        /// </summary>
        public bool Evaluate(out AleTermResult result, TermEvaluate userEvaluate = null, TermAssign userAssign = null) {
            result = new AleTermResult();
            switch (this.TermType) {
                case AleTermType.Atom:
                    result.Value = this.Value;
                    break;
                
                case AleTermType.Variable:
                    if (userEvaluate != null) {
                        var e = new AleTermEvaluateArgs { Name = this.Name };
                        userEvaluate(this, e);
                        result.Value = e.Result;
                    }
                    break;
                
                case AleTermType.Operation:
                    var parameters = new OperationEvalParameters { userEvaluate = userEvaluate, userAssign = userAssign };
                    // A lazy operation (&&, ||, ?:, [ ]) evaluates its operands itself, through
                    // EvaluateOperand; the others (unary and binary) get them evaluated in
                    // FirstParam and SecondParam.
                    if (!this.Operation.Lazy) {
                        for (int i = 0; i < this.Operands.Count; i++) {
                            object value;
                            if (!this.EvaluateOperand(i, ref parameters, out value)) return false;
                            if (i == 0) parameters.FirstParam = value;
                            else parameters.SecondParam = value;
                        }
                    }
                    if (!this.Operation.Evaluator(this, ref parameters, ref result)) result.Value = null;
                    break;
            }
            return result.Value != null;
        }
        
        /// <summary>
        /// Evaluates operand index with the callbacks in parameters.
        /// </summary>
        internal bool EvaluateOperand(int index, ref OperationEvalParameters parameters, out object value) {
            AleTermResult r;
            bool ok = this.Operands[index].Evaluate(out r, parameters.userEvaluate, parameters.userAssign);
            value = r.Value;
            return ok;
        }
    }
}
