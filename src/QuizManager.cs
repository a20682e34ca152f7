/*
 * Runs a multiple-choice quiz on scene objects found by name. Start picks the Arabic or English
 * question asset by current language, draws numOfQuestion questions into allQuestions and shows
 * the first. ShowQuestion fills the Option buttons in shuffled order, OnSelect marks the chosen
 * and correct options and updates the tallies, and NextQuestion advances until gameOver shows and
 * stores the score. The Next button flips once per ShowQuestion and once per OnSelect, so the two
 * must alternate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;

public class QuizManager : MonoBehaviour {

	public enum Game
	{
		DrivingAcademy,
		Badayer
	}
	
	public List<QuizDataBase.QuestionData> allQuestions;
	/// <summary>
	/// Working pool of every question in the selected asset, from which Start draws.
	/// </summary>
	List<QuizDataBase.QuestionData> currentAppQuiz;
	[HideInInspector]public int currQuestionNumber;
	private int correctCount = 0;
	private int wrongCount = 0;
	
	public int numOfQuestion;	//How many questions we have to ask. (Questions can't repeat)
	public bool isRandom = true;	//Randomly pick the questions
	
	[HideInInspector]public bool quizEnd = false;
	
	/*	SCORING	*/
	
	public int scorePerQuestion;
	
	
	public string ___________________;
	
	public Game gameMode;
	public QuizDataBase databaseArabic;
	public QuizDataBase databaseEnglish;
	private QuizDataBase database;		//Database containing all the questions
	
	public Transform arabicAlighn;	
	public Transform englishAlighn;
	
	public UIFont arabicFont;
	public UIFont englishFont;
	
	/*COLORS*/
	
	public Color originalBtnColor = Color.white;
	public Color selectionColor = Color.white;
	public Color correctColor = Color.white;
	public Color wrongColor = Color.white;
	
	/*APP KEY*/
	
	public string appKey = "quiz";
	
	void Awake()
	{
		
	}
	
	void Start()
	{
		/*Flurry and Appengine analytics*/

		FlurryAndroid.logEvent("Quiz");
		AppEngineUtility.logEvent("Quiz");
		
		GameObject.Find("ControlPanel").SetActiveRecursively(true);
		GameObject.Find("MCQsPanel").SetActiveRecursively(true);
		
		GameObject ResultPanel = GameObject.Find("ResultPanel");
		utiles.findChildByName(ResultPanel, "AnchorC").SetActiveRecursively(false);
		
		LanguageCode language = Language.CurrentLanguage();
		if (language == LanguageCode.AR)
		{
			database = databaseArabic;
		}
		else
		{
			database = databaseEnglish;
		}
		
		/*Clean current app list*/
		currentAppQuiz = new List<QuizDataBase.QuestionData>();
		
		
		for (int i = 0; i < database.questions.Count; i++)
		{
			/*Only load the questions for this app*/
			
			currentAppQuiz.Add(database.questions[i]);
			
		}
		
		// When more questions are asked for than exist, only an error is logged and no question is
		// shown.
		if (numOfQuestion > currentAppQuiz.Count)
		{
			Debug.LogError("Even DB does'nt contain this number of questions");
		}
		else
		{
			// Drawing from a copy leaves currentAppQuiz intact, and removing each drawn entry
			// keeps questions from repeating.
			List<QuizDataBase.QuestionData> allQuestionsCopy = new List<QuizDataBase.QuestionData>(currentAppQuiz);
			
			if (isRandom)
			{
				for (int i = 0; i < numOfQuestion; i++)
				{
					// Random.Range with ints excludes the maximum; with 5 questions and
					// numOfQuestion 3 the draws come from 0-4, then 0-3, then 0-2.
					int randomIndex = Random.Range(0, allQuestionsCopy.Count);
					allQuestions.Add(allQuestionsCopy[randomIndex]);
					allQuestionsCopy.RemoveAt(randomIndex);
				}
			}
			else
			{
				// In order mode the whole asset is copied, and only the first numOfQuestion
				// entries are reached because ShowQuestion stops at that count.
				allQuestions = new List<QuizDataBase.QuestionData>(database.questions);
			}
			
			
			ShowQuestion();
		}
	}
	
	/// <summary>
	/// Flips the Next collider, then shows the pressed look while it is off. Starting enabled,
	/// ShowQuestion turns it off and OnSelect turns it back on.
	/// </summary>
	void ToggleNextButton()
	{
		GameObject.Find("Next").collider.enabled = !GameObject.Find("Next").collider.enabled; 
		GameObject.Find("Next").GetComponent<UIImageButton>().OnPress(!GameObject.Find("Next").collider.enabled); 
	}
	
	/// <summary>
	/// Reapplies the pressed look when Next is disabled, leaving an enabled button unchanged.
	/// </summary>
	public void DisableButton()
	{
		if (GameObject.Find("Next").collider.enabled == false)
		{
			GameObject.Find("Next").GetComponent<UIImageButton>().OnPress(true);
		}
	}
	
	void ShowQuestion()
	{
		LanguageCode language = Language.CurrentLanguage();
		/*Toggle NEXT Button*/
		ToggleNextButton();
		
		
		/*Enable/Reset options*/
		for (int i = 1; i <= 4; i++)
		{
			GameObject btn = GameObject.Find("Option" + i);
			
			// Options become clickable again and their highlight sprite is hidden, covering the
			// colour OnSelect applied.
			btn.collider.enabled = true;
			
			btn.GetComponentInChildren<UISlicedSprite>().alpha = 0f;
		}
		
		
		/*Update Question Number label*/
		
		GameObject QuestionIndex = utiles.findChildByName(GameObject.Find("ControlPanel"), "QuestionNumber");
		// currQuestionNumber is zero-based, so the label reads 1/N for the first question; once it
		// reaches numOfQuestion the quiz ends.
		if (currQuestionNumber < numOfQuestion)
		{
			UILabel numLabel = QuestionIndex.GetComponentInChildren<UILabel>();
			numLabel.mFixArabic = false;
			numLabel.text = (currQuestionNumber+1) + "/" + numOfQuestion;
			
			
			/*SET THE QUESTION BLOCK*/
			
			List<string> randomAnswers = new List<string> ();
			
			QuizDataBase.QuestionData currQandA = allQuestions[currQuestionNumber];
			
			// The correct answer goes in first, then every wrong one; the loop below needs an
			// Option button named for each entry.
			randomAnswers.Add(currQandA.correctAnswer);
			
			for (int i = 0; i < currQandA.wrongAnswer.Count; i++)
			{
				randomAnswers.Add(currQandA.wrongAnswer[i]);
			}
			
			
			GameObject Question = GameObject.Find("Question");
			Question.SetActiveRecursively(true);
			UILabel questionLabel = Question.GetComponentInChildren<UILabel>();
			questionLabel.text = currQandA.question;
			
			UITextureDynamic iamge = Question.GetComponentInChildren<UITextureDynamic>();
			iamge.File = "TrafficSigns/" + currQandA.image;
			
			int totalOptions = randomAnswers.Count;
			
			for (int i = 0; i < totalOptions; i++)
			{
				GameObject btn = GameObject.Find("Option" + (i + 1));
				
				// Each button takes a random remaining answer, which is then removed, so every
				// answer is placed once in shuffled order.
				int randomIndex = Random.Range(0, randomAnswers.Count);
				
				/*SET THE ANSWER BLOCK*/
				
				UILabel answerLabel = btn.GetComponentInChildren<UILabel>();
				
				if (language == LanguageCode.AR)
				{
					answerLabel.font = arabicFont;
					questionLabel.font = arabicFont;
					
					answerLabel.pivot = UIWidget.Pivot.Right;
					
					Vector3 localPos = answerLabel.transform.localPosition;
					localPos.x = arabicAlighn.localPosition.x;
					answerLabel.transform.localPosition = localPos;
					
					// Arabic labels carry a three-character prefix: for the first button the text
					// is " .1" followed by the answer, which OnSelect strips with Substring(3).
					answerLabel.text = " ." + (i+1) + randomAnswers[randomIndex];
				}
				else 
				{
					
					answerLabel.font = englishFont;
					questionLabel.font = englishFont;
					
					answerLabel.pivot = UIWidget.Pivot.Left;
					
					Vector3 localPos = answerLabel.transform.localPosition;
					localPos.x = englishAlighn.localPosition.x;
					answerLabel.transform.localPosition = localPos;
					
					
					answerLabel.text = randomAnswers[randomIndex];
				}
				
				randomAnswers.RemoveAt(randomIndex);
			}
		}
		else
		{
			gameOver();
		}
	}
	
	/// <summary>
	/// Locks all options, waits half a second, toggles Next back on, then finds the option whose
	/// text matches the stored correct answer; the first match wins.
	/// </summary>
	IEnumerator OnSelect(string btn)
	{	
		/*Disable all options*/
		
		for (int i = 1; i <= 4; i++)
		{
			GameObject opt = GameObject.Find("Option" + i);
			
			opt.collider.enabled = false;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		
		/*Toggle the next button*/
		ToggleNextButton();
		
		/*Find correct option*/
		
		GameObject correctOption = null;
		string correctAns = string.Empty;
		
		LanguageCode current = Language.CurrentLanguage();
		
		for (int i = 1; i <= 4; i++)
		{
			GameObject opt = GameObject.Find("Option" + i);
			
			
			string optAns = opt.GetComponentInChildren<UILabel>().text;
			if (current == LanguageCode.AR)
			{
				// Removes the prefix added in ShowQuestion so the text compares equal to
				// correctAnswer.
				optAns = optAns.Substring(3);
			}
			
			if (optAns == allQuestions[currQuestionNumber].correctAnswer)
			{
				correctOption = opt;
				correctAns = optAns;
				break;
			}
		}
		
		GameObject selectedOption = GameObject.Find(btn);
		string selOpt = selectedOption.GetComponentInChildren<UILabel>().text;
		
		if (current == LanguageCode.AR)
		{
			selOpt = selOpt.Substring(3);
		}
		
		// A right choice colours only that option; a wrong one colours it wrongColor and also
		// reveals the correct option.
		if (selOpt == correctAns)
		{
			correctOption.GetComponentInChildren<UISlicedSprite>().color = correctColor;
			correctCount++;
			
			GameObject.Find("CorrectAnsCount").GetComponentInChildren<UILabel>().text = correctCount.ToString();
		}
		else
		{
			selectedOption.GetComponentInChildren<UISlicedSprite>().color = wrongColor;
			
			correctOption.GetComponentInChildren<UISlicedSprite>().color = correctColor;
			
			wrongCount++;
			
			GameObject.Find("WrongAnsCount").GetComponentInChildren<UILabel>().text = wrongCount.ToString();
		}
	}
	
	/// <summary>
	/// Advances to the next question; past the last one ShowQuestion calls gameOver instead.
	/// </summary>
	void NextQuestion()
	{
		currQuestionNumber++;
		ShowQuestion();
	}
	
	/// <summary>
	/// Reloads the current scene, which restarts the quiz from Start with fresh counts.
	/// </summary>
	void Replay()
	{
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Pops the last command on the scene's Manager if one exists; levelName is not read.
	/// </summary>
	void GoBack(string levelName)
	{
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		
		if (manager)
		{		
			manager.DoPopLastCommand();
		}
	}
	
	void gameOver()
	{
		GameObject.Find("ControlPanel").SetActiveRecursively(false);
		GameObject.Find("MCQsPanel").SetActiveRecursively(false);
		GameObject ResultPanel = GameObject.Find("ResultPanel");
		utiles.findChildByName(ResultPanel, "AnchorC").SetActiveRecursively(true);
		
		// Percentage truncates toward zero: 2 right out of 3 gives 66.66, stored as 66.
		float tempPercentage = (float)correctCount / (float)numOfQuestion * 100;
		int percentage = (int)tempPercentage;
		

		string correctAns = Language.Get("Correct_Answers");
		string wrongAns = Language.Get("Wrong_Answers");
		string percent = Language.Get("Percentage");
		
		UILabel resultLabel = GameObject.Find("resultLabel").GetComponent<UILabel>();
		string finalText = string.Empty;
		
		// Arabic puts each value before its caption and the percent sign before the number; a
		// language other than Arabic or English leaves the text empty.
		if (Language.CurrentLanguage() == LanguageCode.AR)
		{
			finalText = correctCount + " : " + correctAns + "\n" + wrongCount + " : " + wrongAns + "\n" + "%" + percentage + " : " + percent;
			resultLabel.font = arabicFont;
		}
		else if (Language.CurrentLanguage() == LanguageCode.EN)
		{
			finalText = correctAns + " : " + correctCount + "\n" + wrongAns + " : " + wrongCount + "\n" + percent + " : " + percentage + "%";
			resultLabel.font = englishFont;
		}
		
		resultLabel.mFixArabic = false;
		
		
		resultLabel.text = finalText;
		
		// Scores are saved to preferences and then sent to both analytics calls.
		PlayerPrefsWrapper.SetInt("Quiz_Correct_Ans", correctCount);
		PlayerPrefsWrapper.SetInt("Quiz_Wrong_Ans", wrongCount);
		PlayerPrefsWrapper.SetInt("Quiz_Percentage", percentage);
		
		/*Flurry analytics*/
		
		Dictionary<string, string> articleParams = new Dictionary<string, string>();
		
		articleParams.Add("Total Questions", numOfQuestion.ToString());
		articleParams.Add("Correct Ans", correctCount.ToString());
		articleParams.Add("Wrong Ans", wrongCount.ToString());
		articleParams.Add("Percentage", percentage.ToString());
		
		FlurryAndroid.logEvent("Quiz", articleParams);
		
		/*AppEngine analytics*/
		
		AppEngineUtility.logEvent("Quiz Score=" + correctCount);
	}
	
}
