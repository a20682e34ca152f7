/*
 * Shows a localized question label above a column of localized answer buttons using immediate-mode
 * GUI, and fires an FSM event named after the caption id of the clicked button. OnEnter checks the
 * skin, then setupQuestions fills responses_info and dialogsCount, which OnGUI reads on each GUI
 * pass. Entry zero is the question and the others are buttons, with one extra entry when type is
 * radio or checkBox.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GUI")]
	public class MessageBoxOK : FsmStateAction
	{
		public GUISkin skin;
		public FsmString questionId;
		public FsmString[] responseIds;

		public class Response: Object
		{
			public string captionId;
			public bool isChecked;
			public Rect rect;
		};
		
		Response[] responses_info;
		
		public enum  QuestionType
		{   none,    //обычные кнопки Да - Нет 
		    radio,  //типа редиокнопок
		    checkBox  //флажки
		}                                         
		public QuestionType type = QuestionType.none;

		int dialogsCount;


		public override void Reset()
		{
		}
		
		bool setupQuestions()
		{
			if(responseIds.Length == 0)
				return false;
			if(responseIds.Length > 0)
			{   dialogsCount = responseIds.Length + 1;  //вонпрос
				if(type != QuestionType.none)
				dialogsCount ++;
				
				float maxWidth = Screen.width * 0.5f;
				
				responses_info = new Response [dialogsCount];
				
			float ypoz = 0.0f; //накопитель высоты
				for(int i = 0; i < dialogsCount; i ++)
				{
					responses_info[i] = new Response();
					if(i == 0)
						responses_info[i].captionId = questionId.Value;  //присваиваем id
					else if(type != QuestionType.none   && i == dialogsCount  - 1)
						responses_info[i].captionId = "Enter The Answer";
					else
						responses_info[i].captionId = responseIds[i - 1].Value;     //присваиваем id
					
					string s = Language.Get(responses_info[i].captionId);
					
					Vector2 tmp = skin.button.CalcSize(new GUIContent(s));  //размер текста или намной больше
					// Height comes from CalcHeight at half the screen width, so text that wraps at
					// that width gets a taller rect.
					float button_height = skin.button.CalcHeight( new GUIContent(s), maxWidth); //размер текста для заданной ширины
					
					responses_info[i].rect = new Rect();
					
					responses_info[i].rect.width = maxWidth;  //стандартная кнопка
					responses_info[i].rect.height = button_height; //высота должна вместить текст 
					
					while(responses_info[i].rect.width > maxWidth)
					{
						
						responses_info[i].rect.width -= maxWidth; //корректируем ширину чтобы влезло в заданную
						responses_info[i].rect.height += tmp.y;  //две строки
					}
					if(responses_info[i].rect.width < maxWidth) 
						responses_info[i].rect.width = maxWidth; //чтобы разрывало модальное окно
					
					ypoz += responses_info[i].rect.height; //рассчитываем общую высоту диалога
				}
				
				float xPos = Screen.width * 0.25f;
				float yPos = Screen.height * 0.75f;
				// Entries stack upward from three quarters of the screen height, each top being
				// the previous top minus its own height, so the question ends up highest; e.g. on
				// a 600 px high screen with 40 px entries, the last button is at y 410 and the one
				// before it at 370.
				for(int i = dialogsCount - 1; i >= 0 ; i --) //цикл в обратном порядке
				{
					yPos = yPos - responses_info[i].rect.height; //рассчитываем позицию каждой кнопки
					xPos = (float)Screen.width * 0.5f - responses_info[i].rect.width * 0.5f;
					float yPosit = yPos;
					float width = responses_info[i].rect.width;
					float height = responses_info[i].rect.height;
					responses_info[i].rect = new Rect(xPos, yPosit, width, height); //координаты каждого элемента
				}
				
			}
			return true;
		}
		
		public override void OnEnter()
		{
			if(skin == null)  //если скин не сетед
			{
				if(Manager.Instance != null && ! Manager.Instance.Release)
					Debug.Log("AskQuestion : no default skin is seted");
				Finish();
				return;
			}
			if(!setupQuestions())           //если вопросов не установлено
			{
				Finish();
				return;
			}
		}
		
		public override void OnUpdate()
		{
		}
		public override void OnGUI()
		{   //просто окно
			for(int i = 0; i < dialogsCount; i ++)
			{
				Response info = responses_info[i];
				if(i == 0)
				{
					GUI.Label(info.rect, Language.Get(info.captionId), skin.label);
				}
				else if(GUI.Button(info.rect, Language.Get(info.captionId), skin.button))
				{
					// The event name is the raw caption id, not the translated text, so FSM
					// transitions must use the id.
					Fsm.Event(info.captionId);
				}
			}
		}
		
		public override void OnExit()
		{
		}
	}
}
