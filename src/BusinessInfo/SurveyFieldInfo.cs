using System.Collections.ObjectModel;

namespace UpgradeDatabase.BusinessInfo
{
    /// <summary>
    /// One question of a new survey, stored as XML in PE_Survey.QuestionField.
    /// </summary>
    public class SurveyFieldInfo
    {
        public int QuestionId;
        public string QuestionContent;
        public int QuestionType;
        public int InputType;
        public bool EnableNull;
        public int ContentLength;
        public Collection<string> Settings = new Collection<string>();

        /// <summary>
        /// Takes the question's options in order.
        /// </summary>
        public void CopyToSettings(string[] settings)
        {
            Settings = new Collection<string>(settings);
        }
    }
}
