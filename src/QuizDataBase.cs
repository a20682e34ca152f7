/*
 * Serializable asset of quiz questions, each with one correct answer, a list of wrong ones, an
 * image name, an appKey and a hasDisplayed flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuizDataBase : ScriptableObject
{
	
	[System.Serializable]
	public class QuestionData
	{
		public string question;
		public string correctAnswer;
		public List<string> wrongAnswer;
		public string image;
		public string appKey;
		public bool hasDisplayed;
	}
	
	public List<QuestionData> questions;
}
