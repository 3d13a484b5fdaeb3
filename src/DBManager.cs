using UnityEngine;
using System;
using System.Globalization;
using Firebase.Database; // Realtime Database
using UnityEngine.SceneManagement;

public class DBManager : MonoBehaviour
{
    DatabaseReference DataBase_ref;
    public int player_num;
    // To determine the unique value to split the data and load it in realtime db
    public static int question_index;
    public string q_i;
    public string time_now;

    private void Start()
    {
        //This " DatabaseReference" and " DataBase_ref" is important while pushing Data as child of the rootReference
        DataBase_ref = FirebaseDatabase.DefaultInstance.RootReference; 
        time_now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public void PushtheQnA(QuestionnaireResult ResultList)  //This is the main Function
    {
        // Older user to identify for whom the answer is saved
        player_num = PlayerPrefs.GetInt("local");
        // Finding the current question Index
        question_index = AnswerScript.current_question;
        q_i = "Q" + question_index.ToString();

        //The JsonUtility class has a method called ToJson() that converts JSON data(c sharp class) to a string of realtime db.
        // We should so that data can be added to the realtime database.
        string json = JsonUtility.ToJson(ResultList);


        // Questionnaire -> Player -> time -> Question -> Answer
        // Finally Pushing the data
        DataBase_ref.Child("Questionnaire").Child(player_num.ToString()).Child(time_now).Child(q_i).SetRawJsonValueAsync(json);

        print(json);

    }
}
