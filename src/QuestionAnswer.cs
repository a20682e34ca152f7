/// <summary>
/// Serializable pairing of a quiz question with the player's answer.
/// </summary>
[System.Serializable]
public class QuestionAnswer {
	public QuizDataBase.QuestionData question;
	public string playerAnswer;
}
