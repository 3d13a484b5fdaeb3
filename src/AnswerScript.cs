/*
 * Records one questionnaire answer per button click: question 1 turns a button index into a
 * letter, and later questions send the button's scale number. The static counters are shared by
 * every answer button, so each click moves the whole questionnaire forward. The answer and a
 * player number taken from those counters go to DBManager, which builds its storage key from
 * current_question.
 */
using UnityEngine.UI;
using UnityEngine;

public class AnswerScript : MonoBehaviour
{
    public static int current_question_pointer=0;
    public static int current_question_index=1;

    public int question_index;
    public static int current_question=1;
    public int scale_num;
    public QuestionManager qsmanager;
    public DBManager update;
    public string ans;
    public string Ans;

    public static int player_n;
    public int pn;

    /// <summary>
    /// Maps 0, 1 and 2 to A, B and C; any other value leaves ans at its previous value.
    /// </summary>
    public string selection_index(int tobeswitched)  //question 1 switch case
    {
        switch (tobeswitched)
        {
            case 0:
                ans = "A";
                break;
            case 1:
                ans = "B";
                break;
            case 2:
                ans = "C";
                break;
        }
        return ans;
        
    }
    /// <summary>
    /// Answer calls this after it has incremented current_question_index. For example, answering
    /// question 3 makes the index 4, which gives 3 minus the PlayerPrefs local value (GameManager
    /// stores 1 or 2), so 2 or 1.
    /// </summary>
    public int get_player_AI()
    {
            if (current_question_index == 1)
            {
                pn = 0;
            }
            else if (current_question_index > 2 && current_question_index <= 4)//question 2 and 3
            {
                pn = 3 - PlayerPrefs.GetInt("local");
            }
            else if (current_question_index > 4 && current_question_index <= 6) //question 4 and 5
            {
                pn = 3;
            }
            else if (current_question_index > 6 && current_question_index <= 8) //question 6 and 7
            {
                pn = 4;
            }
            return pn;
    }

    public void Answer() //for button click
    {
        if (current_question_index == 1)
        {
            Ans = selection_index(question_index);
        }
        else
        {
            Ans = scale_num.ToString();
        }
        
	    Debug.Log("selection chosen" + Ans);

	    qsmanager.SwitchCharacterPanel(current_question_index);
	    qsmanager.SwitchButtonType(current_question_index);
        current_question_index++;

        // To Get Player number
        player_n = get_player_AI();
        Debug.Log(current_question_index);
        var answer_data = new QuestionnaireResult(player_n, Ans); // Creating instance of the class QuestionnaireResult
        // Must run before current_question++, because PushtheQnA builds its Q key from
        // current_question.
        update.PushtheQnA(answer_data); // Upload the data replied
        
        current_question++; // Determining the question Index

	    qsmanager.nextq();//loading the next question
	}
}
