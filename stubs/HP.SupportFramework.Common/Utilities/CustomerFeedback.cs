// Stand-in for the host framework's customer feedback kinds
// (HP.SupportFramework.Utilities.CustomerExperience.CustomerFeedback).
namespace HP.SupportFramework.Utilities.CustomerExperience
{
    public class CustomerFeedback
    {
        public enum CustomerFeedbackType
        {
            General,
            Resource
        }

        public enum CustomerFeedbackLaunchPoint
        {
            MainWindow,
            HelpTopic
        }
    }
}
