using UnityEngine;

public class FileGUI : MonoBehaviour
{
}
