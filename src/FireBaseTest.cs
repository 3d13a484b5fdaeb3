/*
 * Empty component; it declares no fields or methods.
 */
using UnityEngine;
using Firebase.Database;

public class FireBaseTest : MonoBehaviour
{  
}
