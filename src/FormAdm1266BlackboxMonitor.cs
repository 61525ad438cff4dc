namespace Super_Sequencer_Designer
{
    /// <summary>
    /// BlackBox (ADM1266): the ADM1260 black box view, whose DbWrapper jobs serve both families,
    /// with each record's power-up count as well.
    /// </summary>
    public class FormAdm1266BlackboxMonitor : FormBlackBoxMonitor
    {
        public FormAdm1266BlackboxMonitor()
        {
            Name = "FormAdm1266BlackboxMonitor";
            AddRecordColumn(ClassObjectProperty.BlackBox_PowerUpCount.DisplayName, ClassObjectProperty.BlackBox_PowerUpCount.Name);
        }
    }
}
