/*
 * Checks localization through the session and the shared localization manager. It covers switching
 * language from the settings, the completeness of all fifteen scripts against the English XML, and
 * the first start choosing a language from the current UI culture.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;

namespace JumpWarrior.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguageButtonsReloadTheGameInEachOfTheFifteenLanguages()
        {
            using var game = new GameSession().StartAtMenu();
            game.Run("click _settingOnOffButton", "click _languageButton1", "wait 1");
            Assert.Equal(1, GameDataManager.GetSelectedLanguageIndex());
            game.Run("click _questButton");
            Assert.Contains("QuestSlot3/QuestProgressUI/QuestTitle: 머나먼 여정", game.Screen());

            var english = new XmlDocument();
            english.LoadXml(((TextAsset)Resources.Load("LocalizationXML/local_en")).text);
            var localization = LocalizationManager.GetSharedInstance();
            // Every script, index 0 to 14, must have a non-empty text for each key of the English
            // file.
            for (int index = 0; index < 15; index++)
            {
                localization.LoadScript(index);
                foreach (XmlNode node in english.SelectSingleNode("text/Jump_Warrior").ChildNodes)
                {
                    string text = localization.GetLocalizedString(node.LocalName);
                    Assert.False(string.IsNullOrEmpty(text), localization.LocalIndexToLocalCode(index) + " lacks " + node.LocalName);
                    // Each placeholder token must appear in the translation exactly when it
                    // appears in the English text, so substitution works in every language.
                    foreach (string token in new[] { "*Count", "*Number", "*Monster_name", "*Shrine_name", "*Monster_bossname" })
                        Assert.Equal(node.InnerText.Contains(token), text.Contains(token));
                }
            }
        }

        [Theory]
        [InlineData("ko-KR", 1, "TUTORIAL_JUMP", "화면을 누르고 있다가 떼면 점프합니다!")]
        [InlineData("zh-Hans", 3, "TUTORIAL_JUMP", "按住屏幕，松开即可跳跃！")]
        public void FirstStartPicksTheDeviceLanguage(string culture, int index, string key, string text)
        {
            var before = CultureInfo.CurrentUICulture;
            // The culture is swapped before the game starts and restored in the finally block, so
            // later tests on this thread see the old culture.
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                using var game = new GameSession().Start();
                game.Run("wait 3");
                Assert.Equal(index, GameDataManager.GetSelectedLanguageIndex());
                Assert.Equal(text, LocalizationManager.GetSharedInstance().GetLocalizedString(key));
                Assert.Contains("_tutorialUI/Text: " + text, game.Screen());
            }
            finally { CultureInfo.CurrentUICulture = before; }
        }
    }
}
