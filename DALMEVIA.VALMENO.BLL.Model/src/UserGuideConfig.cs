/*
 * Describes a step-by-step guide overlay: one set of next and skip button sizes shared by every
 * guide image, plus a list that gives, for each image, where its next button, skip button and
 * check box sit.
 */
using System.Collections.Generic;
 
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class UserGuideConfig
    {
        public int NextButtonWidth;
        public int NextButtonHeight;
        public int SkipButtonWidth;
        public int SkipButtonHeight;
        /// <summary>
        /// One entry per guide image; the constructor starts it as an empty list rather than null,
        /// so entries can be added straight away.
        /// </summary>
        public List<GuideImageConfig> GuidImageConfigs;

        public UserGuideConfig()
        {
            NextButtonWidth = 0;
            NextButtonHeight = 0;
            SkipButtonWidth = 0;
            SkipButtonHeight = 0;
            GuidImageConfigs = new List<GuideImageConfig>();
        }
    }

    public class GuideImageConfig
    {
        public int NextButtonLeft;
        public int NextButtonTop;
        public int SkipButtonLeft;
        public int SkipButtonTop;
        public int CheckBoxLeft;
        public int CheckBoxTop;

        public GuideImageConfig()
        {
            NextButtonLeft = 0;
            NextButtonTop = 0;
            SkipButtonLeft = 0;
            SkipButtonTop = 0;
            CheckBoxLeft = 0;
            CheckBoxTop = 0;
        }
    }
}
