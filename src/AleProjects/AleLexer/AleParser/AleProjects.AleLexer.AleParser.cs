/*
 * Declares the types shared by the expression evaluator: the kinds of operations and terms, the
 * signatures for operation handlers and user callbacks, and the parameter block an operation
 * handler receives.
 */
namespace AleProjects.AleLexer.AleParser {
    using System;
    using System.Collections.Generic;
    
    
    public enum AleOperationType {
        
        Evaluation,
        
        Assignment,
        
        CompoundAssignment,
        
        Increment,
        
        MemberAccess,
        
        ElementAccess,
        
        Index,
        
        InitList,
        
        ObjectConst,
        
        KeyValue,
        
        PropertyValue,
    }
    
    public enum AleTermType {
        
        Unknown,
        
        Atom,
        
        Operation,
        
        Variable,
    }
    
    /// <summary>
    /// The parameter block and the result are passed by reference, so the caller sees whatever the
    /// handler writes to them.
    /// </summary>
    public delegate bool EvaluateOperation(AleTerm term, ref OperationEvalParameters parameters, ref AleTermResult result);
    
    /// <summary>
    /// Bundles a call's arguments: three fixed slots, a general list next to ActualParamsCount, an
    /// object in ClassInstance, and user callbacks for evaluation and assignment.
    /// </summary>
    public struct OperationEvalParameters {
        
        public object FirstParam;
        
        public object SecondParam;
        
        public object ThirdParam;
        
        public System.Collections.Generic.List<object> Parameters;
        
        public int ActualParamsCount;
        
        public object ClassInstance;
        
        public TermEvaluate userEvaluate;
        
        public TermAssign userAssign;
    }
    
    public delegate void TermAssign(AleTerm term, AleTermAssignArgs e);
    
    public delegate void TermEvaluate(AleTerm term, AleTermEvaluateArgs e);
}
