/*
 * Nests in ClassCompiler a delegate type for handlers of sequence-compile-error notifications.
 */
namespace Super_Sequencer_Designer
{
    public partial class ClassCompiler
    {
        public delegate void Adm1266SequenceCompileErrorHandler(object sender, Adm1266SequenceCompileErrorEventArgs e);
    }
}
