/*
 * Runs the questionnaire screen: Start hides every panel, character sprite and answer button, then
 * loads the first question's text and labels. StartQuestionnaire reveals the question panel with
 * its three choice buttons, SwitchButtonType swaps them for the six scale buttons, and
 * SwitchCharacterPanel shows the character a question is about. Each nextq call removes the
 * current entry from QnA and reloads, so the list shrinks until it is empty and the end panel
 * takes over. Which entry is shown, and which set of labels is filled, comes from static fields of
 * AnswerScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Database;

public class QuestionManager : MonoBehaviour
{
    /// <summary>
    /// nextq removes entries from this list, so Count is how many questions remain.
    /// </summary>
    public List<QandA> QnA;
    /// <summary>
    /// Scale buttons; each needs an AnswerScript and a Text on its first child, and element i is
    /// given scale_num i.
    /// </summary>
    public GameObject[] scale0to5;
    /// <summary>
    /// Choice buttons, set up the same way; element i is given question_index i.
    /// </summary>
    public GameObject[] options;

    public int currentQuestion;

    /// <summary>
    /// Static reference to QuestionTxt, refreshed by QuestionGenerater and readable without an
    /// instance.
    /// </summary>
    public static Text currentQuestionString;
    public Text QuestionTxt;

    public GameObject RED;
    public GameObject BLUE;
    public GameObject PINK;
    public GameObject YELLOW;

    public GameObject QuestionPanel;
    public GameObject EndPanel;

    public GameObject Character1Panel;
    public GameObject Character2Panel;
    public GameObject Character3Panel;
    public GameObject Character4Panel;

    public GameObject Ground;

    public GameObject Selection1;
    public GameObject Selection2;
    public GameObject Selection3;
    public GameObject Scale0;
    public GameObject Scale1;
    public GameObject Scale2;
    public GameObject Scale3;
    public GameObject Scale4;
    public GameObject Scale5;

    public GameObject Prequestionnaire;
    public GameObject Acknowledgement;

    public int localn_;

    private void Start()
    {

        Ground.SetActive(false);
        RED.SetActive(false);
        BLUE.SetActive(false);
        PINK.SetActive(false);
        YELLOW.SetActive(false);

        EndPanel.SetActive(false);
        Selection1.SetActive(false);
        Selection2.SetActive(false);
        Selection3.SetActive(false);

        Character1Panel.SetActive(false);
        Character2Panel.SetActive(false);
        Character3Panel.SetActive(false);
        Character4Panel.SetActive(false);

        Scale0.SetActive(false);
        Scale1.SetActive(false);
        Scale2.SetActive(false);
        Scale3.SetActive(false);
        Scale4.SetActive(false);
        Scale5.SetActive(false);
        QuestionGenerater();
    }

    public void StartQuestionnaire()
    {
        
        Prequestionnaire.SetActive(false);
        QuestionPanel.SetActive(true);
        Selection1.SetActive(true);
        Selection2.SetActive(true);
        Selection3.SetActive(true);
        Character1Panel.SetActive(false);
        Character2Panel.SetActive(false);
        Character3Panel.SetActive(false);
        Character4Panel.SetActive(false);
        Scale0.SetActive(false);
        Scale1.SetActive(false);
        Scale2.SetActive(false);
        Scale3.SetActive(false);
        Scale4.SetActive(false);
        Scale5.SetActive(false);
    }
    public void QuestionEnd()
    {

        QuestionPanel.SetActive(false);
        EndPanel.SetActive(true);
    }

    /// <summary>
    /// Removes the current entry before regenerating, so AnswerScript.current_question_pointer must
    /// still fall inside the shorter list; removing the last entry makes QuestionGenerater show the
    /// end panel.
    /// </summary>
    public void nextq()
    {
        QnA.RemoveAt(currentQuestion);
        QuestionGenerater();

    }

    /// <summary>
    /// Reads the local player number from the PlayerPrefs key "local". For CQ 1 or 2 the other
    /// player is shown: local 1 shows Character2Panel and BLUE, local 2 shows Character1Panel and
    /// YELLOW, and any other value shows only Ground. CQ 3–4 shows Character3Panel with PINK, CQ
    /// 5–6 shows Character4Panel with RED, and any other CQ hides all four.
    /// </summary>
    public void SwitchCharacterPanel(int CQ)
    {
        localn_ = PlayerPrefs.GetInt("local");
        if (CQ==1 || CQ==2)
        {
            Ground.SetActive(true);
            if(localn_ == 1)
            {
                Character2Panel.SetActive(true);
                BLUE.SetActive(true);
            }
            else if(localn_ == 2)
            {
                Character1Panel.SetActive(true);
                YELLOW.SetActive(true);
            }
            Character3Panel.SetActive(false);
            Character4Panel.SetActive(false);
            PINK.SetActive(false);
            RED.SetActive(false);
        }
        else if(CQ==3 || CQ==4)
        {
            Character1Panel.SetActive(false);
            Character2Panel.SetActive(false);
            Character3Panel.SetActive(true);
            Character4Panel.SetActive(false);
            YELLOW.SetActive(false);
            BLUE.SetActive(false);
            PINK.SetActive(true);
            RED.SetActive(false);
        }
        else if(CQ==5 || CQ==6)
        {
            Character1Panel.SetActive(false);
            Character2Panel.SetActive(false);
            Character3Panel.SetActive(false);
            Character4Panel.SetActive(true);
            YELLOW.SetActive(false);
            BLUE.SetActive(false);
            PINK.SetActive(false);
            RED.SetActive(true);
        }
        else
        {
            Character1Panel.SetActive(false);
            Character2Panel.SetActive(false);
            Character3Panel.SetActive(false);
            Character4Panel.SetActive(false);
            YELLOW.SetActive(false);
            BLUE.SetActive(false);
            PINK.SetActive(false);
            RED.SetActive(false);
        }
        
        
    }

    /// <summary>
    /// A TP of 1 or more hides the three choice buttons and shows all six scale buttons; 0 or below
    /// changes nothing, so this method never switches back.
    /// </summary>
    public void SwitchButtonType(int TP)
    {
        if (TP >= 1) {
            Selection1.SetActive(false);
            Selection2.SetActive(false);
            Selection3.SetActive(false);
            Scale0.SetActive(true);
            Scale1.SetActive(true);
            Scale2.SetActive(true);
            Scale3.SetActive(true);
            Scale4.SetActive(true);
            Scale5.SetActive(true);

        }
    }
    /// <summary>
    /// Labels button i with Answers[i] and sets its question_index; the question's Answers must
    /// hold at least options.Length entries.
    /// </summary>
    void SetAnswersOption ()
    {
        for(int i = 0; i < options.Length; i++)
        {
            options[i].GetComponent<AnswerScript>().question_index = i;
            options[i].transform.GetChild(0).GetComponent<Text>().text = QnA[currentQuestion].Answers[i];
        }
    }
    /// <summary>
    /// Does the same for the scale buttons, which need Answers entries up to scale0to5.Length - 1.
    /// </summary>
    void SetAnswersScale()
    {
        for (int i = 0; i < scale0to5.Length; i++)
        {
            scale0to5[i].GetComponent<AnswerScript>().scale_num = i;
            scale0to5[i].transform.GetChild(0).GetComponent<Text>().text = QnA[currentQuestion].Answers[i];
        }
    }
    public void QuestionGenerater()
    {
        if (QnA.Count > 0)
        {
            currentQuestion = AnswerScript.current_question_pointer;
            QuestionTxt.text = QnA[currentQuestion].Question;
            currentQuestionString = QuestionTxt;
            // An AnswerScript.current_question of 1 or less fills the choice labels and higher
            // values fill the scale labels; only the labels change here, while SwitchButtonType
            // decides which buttons are visible.
            if (AnswerScript.current_question <=1)
            {
                SetAnswersOption();
            }
            else
            {
                SetAnswersScale();
            }

        }
        else
        {
            Debug.Log("End");
            QuestionEnd();
        }

    }


}

/// <summary>
/// Plain pair of a player/question number and a result string.
/// </summary>
public class QuestionnaireResult
{
    public int _player_nr_question;
    public string result;

    public QuestionnaireResult(int _player_nr_question, string result)
    {
        this._player_nr_question = _player_nr_question;
        this.result = result;
    }
}
