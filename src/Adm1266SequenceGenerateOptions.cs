/*
 * Holds the choices used when generating a sequence: fault-state generation, how and when rails
 * are disabled on faults, timeout handling, sequence-down handling, and blackbox and disable
 * settings for overvoltage and undervoltage faults. The constructor assigns every option except
 * FO_FailureRetry and FO_Blackbox, which start false. Each time-valued property passes its setter
 * value through TimerValueConverter.GetTrimmedTimerValue, so the stored value can differ from the
 * one assigned. The constructor defaults go through the same trimming. The nested enums list the
 * allowed choices for the enum-typed options, with explicit numeric values.
 */
namespace Super_Sequencer_Designer
{
    public class Adm1266SequenceGenerateOptions
    {
        /// <summary>
        /// Backing fields for the five timer properties. They are written only through the setters,
        /// so they always hold trimmed values.
        /// </summary>
        private double m_fo_gotoState1After;
        private double m_to_timeoutAfter;
        private double m_to_railHoldOnTime;
        private double m_to_retryAfter;
        private double m_sdo_transitionTime;

        public Adm1266SequenceGenerateOptions()
        {
            FO_NumberOfFaultStates = GenerateFaultStates.Single;
            FO_DisableRail = DisableRails.FaultState;
            // Assigned through the property rather than the field, so this default of 20 is
            // trimmed the same way a user value would be.
            FO_GotoState1After = 20d;
            FO_OvUvResponse = OvUvResponse.Same;
            TO_TimeoutForEachState = true;
            TO_TimeoutAfter = 20d;
            TO_RailHoldOnTime = 5d;
            TO_RetryAfter = 20d;
            SDO_MonitorOv = false;
            SDO_IntelligentSequenceDown = true;
            SDO_TransitionTime = 10d;
            OVFO_DisableRails = DisableRails.FaultState;
            OVFO_MonitorRailDuringEnable = true;
            OVFO_Blackbox = false;
            UVFO_DisableRails = DisableRails.FaultState;
            UVFO_Blackbox = false;
            TO_Goto = Goto.FaultState;
            TO_Blackbox = false;
        }

        public GenerateFaultStates FO_NumberOfFaultStates { get; set; }

        public DisableRails FO_DisableRail { get; set; }

        public bool FO_FailureRetry { get; set; }

        public double FO_GotoState1After
        {
            get { return m_fo_gotoState1After; }
            // Reading the property straight after assigning it returns the trimmed value, which
            // may not equal what was set.
            set { m_fo_gotoState1After = TimerValueConverter.GetTrimmedTimerValue(value); }
        }

        public OvUvResponse FO_OvUvResponse { get; set; }

        public bool FO_Blackbox { get; set; }

        public bool TO_TimeoutForEachState { get; set; }

        public double TO_TimeoutAfter
        {
            get { return m_to_timeoutAfter; }
            set { m_to_timeoutAfter = TimerValueConverter.GetTrimmedTimerValue(value); }
        }

        public double TO_RailHoldOnTime
        {
            get { return m_to_railHoldOnTime; }
            set { m_to_railHoldOnTime = TimerValueConverter.GetTrimmedTimerValue(value); }
        }

        public double TO_RetryAfter
        {
            get { return m_to_retryAfter; }
            set { m_to_retryAfter = TimerValueConverter.GetTrimmedTimerValue(value); }
        }

        public bool SDO_MonitorOv { get; set; }

        public bool SDO_IntelligentSequenceDown { get; set; }

        public double SDO_TransitionTime
        {
            get { return m_sdo_transitionTime; }
            set { m_sdo_transitionTime = TimerValueConverter.GetTrimmedTimerValue(value); }
        }

        public DisableRails OVFO_DisableRails { get; set; }

        public bool OVFO_MonitorRailDuringEnable { get; set; }

        public bool OVFO_Blackbox { get; set; }

        public DisableRails UVFO_DisableRails { get; set; }

        public bool UVFO_Blackbox { get; set; }

        public Goto TO_Goto { get; set; }

        public bool TO_Blackbox { get; set; }

        public enum DisableRails
        {
            Immediately = 0,
            FaultState = 1,
            SequenceDown = 2,
        }

        public enum GenerateFaultStates
        {
            Single = 0,
            Multiple = 1,
        }

        public enum Goto
        {
            FaultState = 0,
            SequenceDown = 1,
        }

        public enum OvUvResponse
        {
            Same = 0,
            Different = 1,
        }
    }
}
