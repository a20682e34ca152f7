using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// The theory quiz: QuizManager asks N random questions from the current language's QuizDataBase; the player picks
// options (OnSelect from the option buttons), Next moves on, the end shows and saves the counts.
public class QuizTests : HostTest
{

	// Answers the current question with the right option (or a wrong one) as the option button would.
	static void Answer(QuizManager quiz, bool right)
	{
		string correct = quiz.allQuestions[quiz.currQuestionNumber].correctAnswer;
		bool arabic = Language.CurrentLanguage() == LanguageCode.AR;
		string pick = Enumerable.Range(1, 4).Select(i => "Option" + i).First(o =>
		{
			string text = GameObject.Find(o).GetComponentInChildren<UILabel>().text;
			return ((arabic ? text.Substring(3) : text) == correct) == right;
		});
		quiz.SendMessage("OnSelect", pick);
		Player.RunSeconds(0.6f);
		quiz.SendMessage("NextQuestion");
	}

	static QuizManager Round(LanguageCode language, params bool[] answers)
	{
		Language.SwitchLanguage(language);
		AcademyScenes.Quiz(answers.Length);
		Application.LoadLevel("quiz");
		Player.RunFrames(2);
		QuizManager quiz = Object.FindObjectOfType<QuizManager>();
		foreach (bool right in answers) Answer(quiz, right);
		return quiz;
	}

	[Fact]
	public void EnglishRoundCountsAndSavesTheAnswers()
	{
		QuizManager quiz = Round(LanguageCode.EN, true, false, true);

		Assert.Empty(Player.Exceptions);
		Assert.Equal(3, quiz.allQuestions.Distinct().Count());
		Assert.All(quiz.allQuestions, q => Assert.Contains(q, quiz.databaseEnglish.questions));
		Assert.Equal(2, PlayerPrefsWrapper.GetInt("Quiz_Correct_Ans"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Quiz_Wrong_Ans"));
		Assert.Equal(66, PlayerPrefsWrapper.GetInt("Quiz_Percentage"));
		Assert.Equal("Correct answers : 2\nWrong answers : 1\nPercentage : 66%", GameObject.Find("resultLabel").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("AnchorC").activeSelf);
		Assert.Null(GameObject.Find("MCQsPanel"));
	}

	[Fact]
	public void ArabicRoundAsksArabicQuestionsAndStripsTheOptionNumbers()
	{
		QuizManager quiz = Round(LanguageCode.AR, false, true, true, true);

		Assert.Empty(Player.Exceptions);
		Assert.All(quiz.allQuestions, q => Assert.Contains(q, quiz.databaseArabic.questions));
		Assert.Equal(3, PlayerPrefsWrapper.GetInt("Quiz_Correct_Ans"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Quiz_Wrong_Ans"));
		Assert.Equal(75, PlayerPrefsWrapper.GetInt("Quiz_Percentage"));
		Assert.Equal("3 : الإجابات الصحيحة\n1 : الإجابات الخاطئة\n%75 : النسبة المئوية", GameObject.Find("resultLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ReplayReloadsTheQuizAndMoreQuestionsThanTheBankAsksNone()
	{
		QuizManager quiz = Round(LanguageCode.EN, true);
		quiz.SendMessage("Replay");
		Player.RunFrames(2);
		Assert.Equal(new[] { "quiz", "quiz" }, Player.LoadedLevels);
		Assert.Equal(0, Object.FindObjectOfType<QuizManager>().currQuestionNumber);

		// A round longer than the bank logs an error and shows no question.
		AcademyScenes.Quiz(5);
		Application.LoadLevel("quiz");
		Player.RunFrames(2);
		Assert.Empty(Object.FindObjectOfType<QuizManager>().allQuestions);
		Assert.Equal("", GameObject.Find("Question").GetComponent<UILabel>().text);
	}

	// The AskQuestion PlayMaker action draws a question and its responses and sends the clicked response's event.
	[Fact]
	public void AskQuestionSendsTheChosenAnswersEvent()
	{
		var owner = new GameObject("npc");
		PlayMakerFSM fsm = owner.AddComponent<PlayMakerFSM>();
		var ask = new AskQuestion
		{
			Fsm = fsm.Fsm, skin = ScriptableObject.CreateInstance<GUISkin>(),
			responder = new FsmOwnerDefault(), response = new FsmGameObject(),
			questionId = new FsmString { Value = "Q_Speed" }, responses = new[] { new FsmString { Value = "A_40" }, new FsmString { Value = "A_120" } },
		};
		ask.OnEnter();
		ask.OnGUI();
		Assert.Equal(new[] { "Q_Speed", "A_40", "A_120" }, GUI.Texts);

		Input.ClickGUI(Language.Get("A_120"));
		ask.OnGUI();
		Assert.Equal(new[] { "A_120" }, fsm.Fsm.EventLog);
	}
}
