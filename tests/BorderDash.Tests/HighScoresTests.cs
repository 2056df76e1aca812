using System.Reflection;
using Xunit;

namespace BorderDash.Tests
{
    public class HighScoresTests
    {
        internal static HighScoresState.HighScoreData Table(HighScoresState scores)
        {
            return (HighScoresState.HighScoreData)typeof(HighScoresState)
                .GetField("entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scores);
        }
    }
}
