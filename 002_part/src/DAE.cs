using UnityEngine;

public class DAE : OBJ
{
}
