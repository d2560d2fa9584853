#define LOG
using UnityEngine;
using Dravevia;

public class AndroidQuit : MonoBehaviour
{

    void Start()
    {
        EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
        Debug.Log("QUIT BUTTON START");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("QUIT BUTTON SHOWN");
            EtceteraAndroid.showAlert(TextHandler.GetString("partinfoMess"), TextHandler.GetString("surewanttoquitMess"), TextHandler.GetString("okMess"), TextHandler.GetString("cancelMess"));
        }
    }

    void OnDestroy()
    {
        Debug.Log("QUIT BUTTON DESTROY");
        EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
    }

    void alertButtonClickedEvent(string positiveButton)
    {
#if LOG
        Dev.Log(positiveButton);
        Debug.Log("alertButtonClickedEvent " + positiveButton);
#endif
        if (string.Compare(positiveButton, TextHandler.GetString("okMess"), true) == 0) { Application.Quit(); }
    }
}
