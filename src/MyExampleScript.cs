/*
 * A Unity component that exposes an int array and a string, each with a default value for the
 * inspector.
 */
using UnityEngine;

public class MyExampleScript : MonoBehaviour
{
    public int[] intArray = new int[] { 1, 2, 3, 4, 5 };
    public string myString = "myString";
}
