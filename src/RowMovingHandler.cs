/*
 * Declares the callback signature for row-moving events, taking the sender and RowMovingEventArgs.
 */
namespace Super_Sequencer_Designer
{
    public delegate void RowMovingHandler(object sender, RowMovingEventArgs e);
}
