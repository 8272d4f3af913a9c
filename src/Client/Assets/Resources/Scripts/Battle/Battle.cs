/*
 * Converts between points and bearings in degrees, measured in the XZ plane from +z turning toward
 * +x; CalacPointOfAngle steps along a bearing of the kind the angle methods return.
 */
using UnityEngine;
using System;
public class MoveHelper
{
    public const float PI = 3.1415925f;
	
	public const float RadToDeg = 180f/PI;
	
	public const float DegToRad = PI/180f;
	
	public static float CalacAngle2(Vector3 pos1,Vector3 pos2)
	{
		float A = pos2.x - pos1.x;
		float Z = pos2.z - pos1.z;
		float H = (float)Math.Sqrt(A*A+Z*Z);
		// Coincident points return 0 rather than dividing by a zero length.
		if(H==0)
			return 0;
		// Asin gives -90 to 90, and the branches fold it into 0 to 360; for example, offset
		// (-1,-1) gives -45, which becomes 225.
		float angle = RadToDeg*(float)Math.Asin(A/H);
		if(Z<0)
		{	
			angle -= 180;
			angle*=-1;
		}
		else if(A<0 && Z>0)
		{
			angle += 360;
		}
		return angle;
	}
	
	public static float CalacAngleOfCenterInXZ(Vector3 center,Vector3 point)
	{
		Vector3 pos1 = Vector3.zero;
		Vector3 pos2 = point - center;
		return CalacAngle2(pos1,pos2);
	}
	
	public static float CalacAngleOfCenterInXY(Vector3 center,Vector3 point)
	{
		Vector3 pos1 = Vector3.zero;
		// Moves y into z so that the XY bearing is measured from +y.
		Vector3 center2 = new Vector3(center.x,0,center.y);
		Vector3 point2 = new Vector3(point.x,0,point.y);
		Vector3 pos2 = point2 - center2;
		return CalacAngle2(pos1,pos2);
	}
	
	public static Vector3 CalacPointOfAngle(Vector3 point,float distance,float angle)
	{
		Vector3 localpoint = new Vector3(point.x,point.y,point.z);
		localpoint.x += distance*(float)Math.Sin(DegToRad*angle);
		localpoint.z += distance*(float)Math.Cos(DegToRad*angle);
		return localpoint;
	}
	

}
