/*
 * Static extension helpers for a Unity game. Most of them do geometry on the horizontal XZ plane:
 * flat distances, turning to face a target, nearest-item searches and side-of-direction tests.
 * Others compute list statistics, wrap angles, schedule delayed callbacks, centre UI
 * RectTransforms and format text. No static field exists, so calls share no state. Several methods
 * build on others: the nearest searches call SqrDistanceXZ, ExtremumY calls the List<float> Max
 * here, the forward and 45-degree tests reuse IsLeft/IsRight, and PointInRect uses
 * CenterPositionGlobal. The timer helpers need a live MonoBehaviour to host the coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class AdditionalExtension
{
    //PLAYERCONTROLLER
    /// <summary>
    /// Transform интерполируется вокруг точки look_point независимо от Y
    /// </summary>
    public static void LookXZ(this Transform _transform, Transform look_point)
    {
        // Projects the own position, the target and forward to (x, z) pairs, so height differences
        // never tilt the result; only the yaw changes.
        Vector2 this_pos = new Vector2(_transform.position.x, _transform.position.z);
        Vector2 vector_to_target = new Vector2(look_point.position.x, look_point.position.z) - this_pos;

        Vector2 vector_forward = new Vector2(_transform.forward.x, _transform.forward.z);

        // SignedAngle from the target direction to forward is the yaw still missing; adding it to
        // eulerAngles.y turns forward onto the target. Example: forward +z with the target on +x
        // gives SignedAngle((1,0),(0,1)) = +90, and +90 about Y faces +x. The X and Z Euler angles
        // are kept. A target at the same XZ spot gives a zero vector, for which the angle is 0, so
        // no turn happens.
        float angle = Vector2.SignedAngle(vector_to_target, vector_forward);
        _transform.eulerAngles += Vector3.up * angle;
    }
    /// <summary>
    /// Same turn as the Transform overload, aiming at a raw world point; the point's y is ignored.
    /// </summary>
    public static void LookXZ(this Transform _transform, Vector3 look_point)
    {
        Vector2 this_pos = new Vector2(_transform.position.x, _transform.position.z);
        Vector2 vector_to_target = new Vector2(look_point.x, look_point.z) - this_pos;

        Vector2 vector_forward = new Vector2(_transform.forward.x, _transform.forward.z);

        float angle = Vector2.SignedAngle(vector_to_target, vector_forward);
        _transform.eulerAngles += Vector3.up * angle;
    }
    /// <summary>
    /// Расстояние dist, но без учета в Y
    /// </summary>
    public static float DistanceXZ(this Transform _transform, Vector3 _point)
    {
        // Example: position (0,10,0) and point (3,-5,4) give sqrt(9+16) = 5; the 15-unit height
        // gap does not count.
        Vector2 point_1_XZ = new Vector2(_transform.position.x, _transform.position.z);
        Vector2 point_2_XZ = new Vector2(_point.x, _point.z);

        return Vector2.Distance(point_1_XZ, point_2_XZ);
    }
    /// <summary>
    /// Находится ли _point, в пределах радиуса r проекции _center на плоскость XZ.
    /// </summary>
    public static bool CheckPointInRadiusXZ(this Vector3 _center, float radius, Vector3 _point)
    {
        Vector2 point_1_XZ = new Vector2(_center.x, _center.z);
        Vector2 point_2_XZ = new Vector2(_point.x, _point.z);

        // Compares squared lengths, so no square root is taken; the boundary counts as inside.
        // Example: center (0,5,0), point (3,-2,4), radius 5 gives 25 <= 25, true. Because radius
        // is squared, a negative radius acts like its absolute value.
        if ((point_1_XZ - point_2_XZ).sqrMagnitude <= radius * radius)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Находится ли _point, в пределах радиуса r проекции _center на плоскость XZ.
    /// </summary>
    public static bool CheckPointInRadiusXZ(this Vector3 _center, float radius, Vector3 _point, ref float sqr_distance)
    {
        Vector2 point_1_XZ = new Vector2(_center.x, _center.z);
        Vector2 point_2_XZ = new Vector2(_point.x, _point.z);

        // sqr_distance is written whether or not the point is inside, so the caller can reuse it;
        // it holds the squared distance, not the distance.
        sqr_distance = (point_1_XZ - point_2_XZ).sqrMagnitude;
        if (sqr_distance <= radius * radius)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //AIMOVER
    /// <summary>
    /// Поворот вокруг оси Y, чтобы смотреть на цель(плоскость XZ), отсчет от forward.
    /// </summary>
    public static void Rotate_LookTargetXZ(this Transform transform, Transform target)
    {
        // Same computation as LookXZ(Transform), so both give the same turn for the same input; X
        // and Z Euler angles are kept.
        Vector2 this_pos = new Vector2(transform.position.x, transform.position.z);
        Vector2 vector_to_target = new Vector2(target.position.x, target.position.z) - this_pos;

        Vector2 vector_forward = new Vector2(transform.forward.x, transform.forward.z);

        float angle = Vector2.SignedAngle(vector_to_target, vector_forward);
        transform.eulerAngles += Vector3.up * angle;
        
    }
    /// <summary>
    /// Поворот вокруг оси Y, чтобы смотреть на точку(плоскость XZ) target, отсчет от forward.
    /// </summary>
    public static void Rotate_LookTargetXZ(this Transform transform, Vector3 target)
    {
        // Point version of the turn above; target.y is ignored.
        Vector2 this_pos = new Vector2(transform.position.x, transform.position.z);
        Vector2 vector_to_target = new Vector2(target.x, target.z) - this_pos;

        Vector2 vector_forward = new Vector2(transform.forward.x, transform.forward.z);

        float angle = Vector2.SignedAngle(vector_to_target, vector_forward);
        transform.eulerAngles += Vector3.up * angle;
        
    }

    //ARCHER
    /// <summary>
    /// Расстояние, без учета Y координаты.
    /// </summary>
    public static float DistanceXZ(this Vector3 point_1, Vector3 point_2)
    {
        // Example: (1,0,1) and (4,9,5) give 5, with the y values dropped.
        Vector2 point_1_XZ = new Vector2(point_1.x, point_1.z);
        Vector2 point_2_XZ = new Vector2(point_2.x, point_2.z);

        return Vector2.Distance(point_1_XZ, point_2_XZ);
    }
    /// <summary>
    /// point_1 is taken as an already projected (x, z) pair, so its y field stands for world z.
    /// </summary>
    public static float DistanceXZ(this Vector2 point_1, Vector3 point_2)
    {
        Vector2 point_2_XZ = new Vector2(point_2.x, point_2.z);
        return Vector2.Distance(point_1, point_2_XZ);
    }
    /// <summary>
    /// Squared XZ distance, which avoids a square root and keeps the same order as the true
    /// distance. Every nearest-item search here compares with it. Example: (1,0,1) and (4,9,5) give
    /// 9 + 16 = 25.
    /// </summary>
    public static float SqrDistanceXZ(this Vector3 point_1, Vector3 point_2)
    {
        Vector2 point_1_XZ = new Vector2(point_1.x, point_1.z);
        Vector2 point_2_XZ = new Vector2(point_2.x, point_2.z);
        return Vector2.SqrMagnitude(point_1_XZ - point_2_XZ);
    }
    public static float SqrDistanceXZ(this Vector2 point_1, Vector3 point_2)
    {
        Vector2 point_2_XZ = new Vector2(point_2.x, point_2.z);
        return Vector2.SqrMagnitude(point_1 - point_2_XZ);
    }
    /// <summary>
    /// Here the Vector2 is the second argument and is likewise read as (x, z).
    /// </summary>
    public static float SqrDistanceXZ(this Vector3 point_1, Vector2 point_2)
    {
        return Vector2.SqrMagnitude(new Vector2(point_1.x, point_1.z) - point_2);
    }

    public static float UnsignedAngleXZ(this Vector3 v1, Vector3 v2)
    {
        // Result lies in 0..180 and does not tell the turning side. Vertical parts are dropped, so
        // (0,1,1) and (0,-5,1) give 0.
        Vector2 v1XZ = new Vector2(v1.x, v1.z);
        Vector2 v2XZ = new Vector2(v2.x, v2.z);
        return Vector2.Angle(v1XZ, v2XZ);
    }

    public static Vector3 ToX(this Vector3 point, float x)
    {
        // Vector3 is a struct passed by value, so the caller's vector is unchanged and the edited
        // copy is returned. This allows pos = pos.ToX(0) in one expression.
        point.x = x;
        return point;
    }
    public static Vector3 ToY(this Vector3 point, float y)
    {
        point.y = y;
        return point;
    }
    public static Vector3 ToZ(this Vector3 point, float z)
    {
        point.z = z;
        return point;
    }
    /// <summary>
    /// Дает вектор в XZ
    /// </summary>
    public static Vector2 ToVectorXZ(this Vector3 point)
    {
        // World z becomes the Vector2's y, the layout that the Vector2 overloads of DistanceXZ,
        // SqrDistanceXZ and NearestXZ expect.
        return new Vector2(point.x, point.z);
    }

    /// <summary>
    /// Средняя позиция трансформов в листе
    /// </summary>
    public static Vector3 AvgPosition(this List<Transform> list)
    {
        // An empty list returns Vector3.zero instead of dividing by zero.
        Vector3 result = Vector3.zero;
        if (list.Count > 0)
        {
            foreach (Transform t in list)
            {
                result += t.position;
            }
            // Plain mean of world positions. Example: (0,0,0) and (2,4,6) give (1,2,3).
            return result / list.Count;
        }
        else return result;
    }
    /// <summary>
    /// Ближайший transform в listе transform
    /// </summary>
    public static Transform NearestTransformXZ(this Vector3 point, List<Transform> transforms)
    {
        // 100 is only a placeholder, never a search limit. A non-null first element overwrites it,
        // and a null first element is bypassed by the nearestTransform == null test below. Returns
        // null for an empty list or one holding only nulls.
        float nearestDistance = 100;
        Transform nearestTransform = null;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                nearestDistance = point.SqrDistanceXZ(transforms[0].position);
                nearestTransform = transforms[0];
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            float tempDistance = point.SqrDistanceXZ(transforms[i].position);

            // The null test lets the first non-null element win even when slot 0 was null. Strict
            // < keeps the earlier element on equal distances.
            if (nearestTransform == null || tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                nearestTransform = transforms[i];
            }
        }
        return nearestTransform;
    }
    /// <summary>
    /// Returns the nearest point itself, not its index. pointExists is set to false with
    /// Vector3.zero on an empty list and to true otherwise, telling a real origin point from
    /// "none".
    /// </summary>
    public static Vector3 NearestXZ(this Vector3 point, List<Vector3> points, ref bool pointExists)
    {
        // The list holds structs with no null slots, so the first element always replaces 100
        // before any comparison.
        float nearestDistance = 100;
        Vector3 result = Vector3.zero;
        if (points.Count > 0)
        {
            nearestDistance = point.SqrDistanceXZ(points[0]);
            result = points[0];
        }
        else
        {
            pointExists = false;
            return Vector3.zero;
        }
        for (int i = 1; i < points.Count; i++)
        {
            float tempDistance = point.SqrDistanceXZ(points[i]);

            // Strict < keeps the earliest of equally near points.
            if (tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                result = points[i];
            }
        }
        pointExists = true;
        return result;
    }
    /// <summary>
    /// Each list entry is an (x, z) pair compared against the projection of point, and the winning
    /// pair is returned unchanged.
    /// </summary>
    public static Vector2 NearestXZ(this Vector3 point, List<Vector2> points, ref bool pointExists)
    {
        float nearestDistance = 100;
        Vector2 result = Vector2.zero;
        if (points.Count > 0)
        {
            nearestDistance = point.SqrDistanceXZ(points[0]);
            result = points[0];
        }
        else
        {
            pointExists = false;
            return Vector2.zero;
        }
        for (int i = 1; i < points.Count; i++)
        {
            float tempDistance = point.SqrDistanceXZ(points[i]);

            if (tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                result = points[i];
            }
        }
        pointExists = true;
        return result;
    }
    /// <summary>
    /// Выведет Vector3.zero в ситуации, когда нет ни одной точки
    /// </summary>
    public static Vector3 NearestXZ(this Vector3 point, List<Vector3> points)
    {
        // An empty list and a nearest point at the origin both return Vector3.zero; the ref bool
        // overload tells them apart.
        float nearestDistance = 100;
        Vector3 result = Vector3.zero;
        if (points.Count > 0)
        {
            nearestDistance = point.SqrDistanceXZ(points[0]);
            result = points[0];
        }
        else return Vector3.zero;
        for (int i = 1; i < points.Count; i++)
        {
            float tempDistance = point.SqrDistanceXZ(points[i]);

            if (tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                result = points[i];
            }
        }
        return result;
    }
    /// <summary>
    /// Выведет Vector3.zero в ситуации, когда нет ни одной точки
    /// </summary>
    public static Vector3 NearestXZ(this Vector3 point, List<Vector3> points, ref int indexNearest)
    {
        // indexNearest is only written when the list is non-empty; on an empty list it keeps the
        // caller's value. Callers therefore preset it, for example to -1, or check Count.
        float nearestDistance = 100;
        Vector3 result = Vector3.zero;
        if (points.Count > 0)
        {
            nearestDistance = point.SqrDistanceXZ(points[0]);
            result = points[0];
            indexNearest = 0;
        }
        else return Vector3.zero;
        for (int i = 1; i < points.Count; i++)
        {
            float tempDistance = point.SqrDistanceXZ(points[i]);

            if (tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                result = points[i];
                indexNearest = i;
            }
        }
        return result;
    }
    /// <summary>
    /// Ближайший transform в MonoBehaviour[]. Возврат null, если массив пуст.
    /// </summary>
    public static Transform NearestTransformXZ(this Vector3 point, MonoBehaviour[] scripts)
    {
        // Same null-skipping search as the List<Transform> version, over components; it returns
        // the component's transform.
        float nearestDistance = 100;
        Transform nearestTransform = null;
        if (scripts.Length > 0)
        {
            if (scripts[0] != null)
            {
                nearestDistance = point.SqrDistanceXZ(scripts[0].transform.position);
                nearestTransform = scripts[0].transform;
            }
        }
        else return null;
        for (int i = 1; i < scripts.Length; i++)
        {
            if (scripts[i] == null) continue;
            float tempDistance = point.SqrDistanceXZ(scripts[i].transform.position);

            if (nearestTransform == null || tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                nearestTransform = scripts[i].transform;
            }
        }
        return nearestTransform;
    }
    /// <summary>
    /// Ближайший GameObject в листе. Возврат null, если лист пуст.
    /// </summary>
    public static GameObject NearestGameObjectXZ(this Vector3 point, List<GameObject> objects)
    {
        // Same search returning the GameObject. null slots are skipped, and null is returned when
        // nothing non-null exists.
        float nearestDistance = 100;
        GameObject nearestGameObject = null;
        if (objects.Count > 0)
        {
            if (objects[0] != null)
            {
                nearestDistance = point.SqrDistanceXZ(objects[0].transform.position);
                nearestGameObject = objects[0];
            }
        }
        else return null;
        for (int i = 1; i < objects.Count; i++)
        {
            if (objects[i] == null) continue;
            float tempDistance = point.SqrDistanceXZ(objects[i].transform.position);

            if (nearestGameObject == null || tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                nearestGameObject = objects[i];
            }
        }
        return nearestGameObject;
    }
    /// <summary>
    /// Returns the first object in list order that lies strictly inside the XZ rectangle, not the
    /// nearest one; y is ignored. corner_bl needs smaller x and z than corner_fr; with swapped
    /// corners nothing matches. Example: corners (0,_,0) and (10,_,5) accept (3,7,2) but reject
    /// (10,0,2), because edges are excluded.
    /// </summary>
    public static GameObject GameObjectInRect(this List<GameObject> objects, Vector3 corner_bl, Vector3 corner_fr)
    {
        // левый нижний и правый верхний
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] == null) continue;
            if ((objects[i].transform.position.z > corner_bl.z) &&
                (objects[i].transform.position.z < corner_fr.z) &&
                (objects[i].transform.position.x > corner_bl.x) &&
                (objects[i].transform.position.x < corner_fr.x)
                )
            {
                return objects[i];
            }
        }

        return null;
    }
    /// <summary>
    /// Ближайший монобех в MonoBehaviour[]. Возврат null, если массив пуст.
    /// </summary>
    public static MonoBehaviour NearestMonoBehaviourXZ(this Vector3 point, MonoBehaviour[] scripts)
    {
        // Same search as NearestTransformXZ(MonoBehaviour[]) but returns the component itself.
        float nearestDistance = 100;
        MonoBehaviour nearestScript = null;
        if (scripts.Length > 0)
        {
            if (scripts[0] != null)
            {
                nearestDistance = point.SqrDistanceXZ(scripts[0].transform.position);
                nearestScript = scripts[0];
            }
        }
        else return null;
        for (int i = 1; i < scripts.Length; i++)
        {
            if (scripts[i] == null) continue;
            float tempDistance = point.SqrDistanceXZ(scripts[i].transform.position);

            if (nearestScript == null || tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                nearestScript = scripts[i];
            }
        }
        return nearestScript;
    }
    /// <summary>
    /// Ближайший transform в листе MonoBehaviour. Возврат null, если лист пуст.
    /// </summary>
    public static Transform NearestTransformXZ(this Vector3 point, List<MonoBehaviour> scripts)
    {
        // List counterpart of the array version, returning the nearest component's transform.
        float nearestDistance = 100;
        Transform nearestTransform = null;
        if (scripts.Count > 0)
        {
            if (scripts[0] != null)
            {
                nearestDistance = point.SqrDistanceXZ(scripts[0].transform.position);
                nearestTransform = scripts[0].transform;
            }
        }
        else return null;
        for (int i = 1; i < scripts.Count; i++)
        {
            if (scripts[i] == null) continue;
            float tempDistance = point.SqrDistanceXZ(scripts[i].transform.position);

            if (nearestTransform == null || tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                nearestTransform = scripts[i].transform;
            }
        }
        return nearestTransform;
    }
    /// <summary>
    /// Ближайший GameObject в листе с его индексом. Возврат null, если лист пуст.
    /// </summary>
    public static GameObject NearestGameObjectXZ(this Vector3 point, List<GameObject> objects, ref int nearestIndex)
    {
        // nearestIndex is preset to -1 before the empty check, so it stays -1 for an empty or
        // all-null list. Otherwise it counts positions in objects, null slots included.
        float nearestDistance = 100;
        GameObject nearestGameObject = null;
        nearestIndex = -1;
        if (objects.Count > 0)
        {
            if (objects[0] != null)
            {
                nearestDistance = point.SqrDistanceXZ(objects[0].transform.position);
                nearestGameObject = objects[0];
                nearestIndex = 0;
            }
        }
        else return null;
        for (int i = 1; i < objects.Count; i++)
        {
            if (objects[i] == null) continue;
            float tempDistance = point.SqrDistanceXZ(objects[i].transform.position);

            if (nearestGameObject == null || tempDistance < nearestDistance)
            {
                nearestDistance = tempDistance;
                nearestGameObject = objects[i];
                nearestIndex = i;
            }
        }
        return nearestGameObject;
    }
    /// <summary>
    /// Максимальный трансформ по Y
    /// </summary>
    public static Transform MaxY(this List<Transform> transforms)
    {
        // Highest world y among non-null transforms. Ties keep the earlier one, and the result is
        // null when the list is empty or all null.
        Transform result = null;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                result = transforms[0];
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            if (result == null || transforms[i].position.y > result.position.y)
            {
                result = transforms[i];
            }
        }
        return result;
    }
    /// <summary>
    /// Минимальный трансформ по Y
    /// </summary>
    public static Transform MinY(this List<Transform> transforms)
    {
        // Mirror of MaxY with < : lowest world y, ties keep the earlier one.
        Transform result = null;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                result = transforms[0];
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            if (result == null || transforms[i].position.y < result.position.y)
            {
                result = transforms[i];
            }
        }
        return result;
    }
    /// <summary>
    /// Максимальный, с индексом
    /// </summary>
    public static Transform MaxY(this List<Transform> transforms, ref int index)
    {
        // index is set only when a non-null transform is found, so it keeps the caller's value for
        // an empty or all-null list.
        Transform result = null;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                result = transforms[0];
                index = 0;
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            if (result == null || transforms[i].position.y > result.position.y)
            {
                result = transforms[i];
                index = i;
            }
        }
        return result;
    }
    /// <summary>
    /// Минимальный, с индексом
    /// </summary>
    public static Transform MinY(this List<Transform> transforms, ref int index)
    {
        Transform result = null;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                result = transforms[0];
                index = 0;
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            if (result == null || transforms[i].position.y < result.position.y)
            {
                result = transforms[i];
                index = i;
            }
        }
        return result;
    }

    /// <summary>
    /// Ranks by syncList[i].y instead of the transforms' own positions, with indexes matching the
    /// transforms list. syncList must have at least as many entries as transforms, or indexing
    /// throws. Entries whose transform is null are ignored.
    /// </summary>
    public static Transform MaxY(this List<Transform> transforms, List<Vector3> syncList, ref int index)
    {
        Transform result = null;
        float maxY = 0;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                result = transforms[0];
                maxY = syncList[0].y;
                index = 0;
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            // The starting maxY of 0 never decides anything, because result == null accepts the
            // first non-null slot whatever its y, even a negative one.
            if (result == null || syncList[i].y > maxY)
            {
                result = transforms[i];
                maxY = syncList[i].y;
                index = i;
            }
        }
        return result;
    }
    /// <summary>
    /// Mirror of the synced MaxY that keeps the smallest syncList y.
    /// </summary>
    public static Transform MinY(this List<Transform> transforms, List<Vector3> syncList, ref int index)
    {
        Transform result = null;
        float minY = 0;
        if (transforms.Count > 0)
        {
            if (transforms[0] != null)
            {
                result = transforms[0];
                minY = syncList[0].y;
                index = 0;
            }
        }
        else return null;
        for (int i = 1; i < transforms.Count; i++)
        {
            if (transforms[i] == null) continue;
            if (result == null || syncList[i].y < minY)
            {
                result = transforms[i];
                minY = syncList[i].y;
                index = i;
            }
        }
        return result;
    }
    /// <summary>
    /// Экстремум по Y
    /// </summary>
    public static Vector3 ExtremumY(this List<Vector3> selection, List<Vector3> curve)
    {
        // For each selection point, takes its largest |y difference| to any curve point. It
        // returns the selection point whose largest difference is the greatest. Example: selection
        // y 0 and 5 against curve y 1 and 2 gives 2 and 4, so the y = 5 point wins.
        Vector3 result = Vector3.zero;
        int i, j;
        List<float> deviations = new List<float>();
        float max = 0;
        float current_max = 0;

        for (i = 0; i < selection.Count; i++)
        {
            for (j = 0; j < curve.Count; j++)
            {
                deviations.Add(Mathf.Abs(selection[i].y - curve[j].y));
            }
            // Max is this class's List<float> extension and returns 0 for an empty list. With an
            // empty curve no point exceeds current_max 0, and Vector3.zero is returned. Strict >
            // keeps the earlier point on ties.
            max = deviations.Max();
            if (max > current_max)
            {
                current_max = max;
                result = selection[i];
            }
            deviations.Clear();
        }
        return result;
    }
    /// <summary>
    /// Экстремум по Y
    /// </summary>
    public static Vector3 AExtremumY(this List<Vector3> selection, List<Vector3> curve)
    {
        // Picks the selection point whose largest |y difference| to the curve is the smallest.
        // Starting from float.MaxValue, the first selection point is always taken at first. In the
        // example above (0 gives 2, 5 gives 4) the y = 0 point wins. An empty curve gives 0
        // everywhere, so the first point is returned; an empty selection returns Vector3.zero.
        Vector3 result = Vector3.zero;
        int i, j;
        List<float> deviations = new List<float>();
        float max = 0;
        float current_min = float.MaxValue;

        for (i = 0; i < selection.Count; i++)
        {
            for (j = 0; j < curve.Count; j++)
            {
                deviations.Add(Mathf.Abs(selection[i].y - curve[j].y));
            }
            max = deviations.Max();
            if (max < current_min)
            {
                current_min = max;
                result = selection[i];
            }
            deviations.Clear();
        }
        return result;
    }
    /// <summary>
    /// Установлен ли бит _type в маске _mask
    /// </summary>
    public static bool CheckBitMask(this int _mask, int _type)
    {
        // Shift binds tighter than |, so this ORs in bit _type and checks that nothing changed.
        // Example: mask 5 (binary 101) with type 2 gives 5 | 4 = 5, true; with type 1 it gives 5 |
        // 2 = 7, false. C# masks an int shift count to its low 5 bits, so type 32 tests bit 0.
        return _mask == (_mask | 1 << _type);
    }
    /// <summary>
    /// Присваивает позиции Y трансформа значение y.
    /// </summary>
    public static void SetY(this Transform transform, float y)
    {
        // Transform.position returns a copy, so the vector is read, edited and written back;
        // assigning to position.y directly does not compile.
        Vector3 new_pos = transform.position;
        new_pos.y = y;
        transform.position = new_pos;
    }
    /// <summary>
    /// Возвращает true, если в списке есть элемент, принадлежащий объекту go
    /// </summary>
    public static bool ContainsGO(this List<Selectable> list, GameObject go)
    {
        // Matches by owning GameObject, so any Selectable on go counts; the scan is linear.
        foreach(Selectable selectable in list)
        {
            if(selectable.gameObject == go)
            {
                return true;
            }
        }  
        return false;
    }
    /// <summary>
    /// Проверяет, работает ли игровой объект в унити.
    /// </summary>
    public static bool IsVisible(this GameObject go)
    {
        // True only when the object and every ancestor are active; renderers and camera view play
        // no part.
        return go.activeSelf && go.activeInHierarchy;
    }
    /// <summary>
    /// Случайный элемент из списка(возможны повторы)
    /// </summary>
    public static MonoBehaviour RandomItem(this List<MonoBehaviour> list)
    {
        if (list.Count == 0) return null;
        // The int overload of UnityEngine.Random.Range excludes the upper bound, so the index runs
        // 0..Count-1. An empty list returns null before Range is called.
        return list[Random.Range(0, list.Count)];
    }

    //DEBUG-----DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------DEBUG------

    /// <summary>
    /// СТРОКА ЧЕРЕЗ ПРОБЕЛ
    /// </summary>
    public static string DebugString(this List<int> list)
    {
        // Every element is followed by one space, including the last; an empty list gives "".
        string result = "";
        for (int i = 0; i < list.Count; i++)
        {
            result += list[i].ToString() + " ";
        }
        return result;
    }
    /// <summary>
    /// СТРОКА ЧЕРЕЗ ПРОБЕЛ
    /// </summary>
    public static string DebugString(this List<float> list)
    {
        string result = "";
        for (int i = 0; i < list.Count; i++)
        {
            result += list[i].ToString() + " ";
        }
        return result;
    }
    /// <summary>
    /// СТРОКА ЧЕРЕЗ ПРОБЕЛ
    /// </summary>
    public static string DebugString(this List<Vector2> list)
    {
        string result = "";
        for (int i = 0; i < list.Count; i++)
        {
            result += list[i].ToString() + " ";
        }
        return result;
    }
    /// <summary>
    /// СТРОКА ЧЕРЕЗ ПРОБЕЛ
    /// </summary>
    public static string DebugString(this List<Vector3> list)
    {
        string result = "";
        for (int i = 0; i < list.Count; i++)
        {
            result += list[i].ToString() + " ";
        }
        return result;
    }
    /// <summary>
    /// Most frequent value. values and counts are parallel lists, so counts[k] is the tally of
    /// values[k]; the search is quadratic in the list length.
    /// </summary>
    public static float Mode(this List<float> list)
    {
        List<float> values = new List<float>();
        List<int> counts = new List<int>();
        int maxCount = 0;
        float mode = 0;
        for (int i = 0; i < list.Count; i++)
        {
            // Contains and IndexOf use exact float equality, so values differing by rounding are
            // tallied apart.
            if (values.Contains(list[i]))
            {
                counts[values.IndexOf(list[i])]++;
            }
            else
            {
                values.Add(list[i]);
                counts.Add(1);
            }
        }
        for (int i = 0; i < counts.Count; i++)
        {
            // Strict > makes the earliest-seen value win a tie. Example: [2,3,3,2,5] gives counts
            // [2,2,1], so 2 is returned. An empty list returns 0.
            if (counts[i] > maxCount)
            {
                maxCount = counts[i];
                mode = values[i];
            }
        }
        return mode;
    }
    /// <summary>
    /// Среднее арифметическое
    /// </summary>
    public static float Average(this List<float> list)
    {
        // An empty list returns 0 instead of dividing by zero.
        if (list.Count == 0) return 0;
        float result = 0;
        for (int i = 0; i < list.Count; i++)
        {
            result += list[i];
        }
        return result / list.Count;
    }
    /// <summary>
    /// Максимальный элемент
    /// </summary>
    public static float Max(this List<float> list)
    {
        // An empty list returns 0. Any other list returns its true maximum, so an all-negative
        // list gives a negative result. ExtremumY and AExtremumY depend on this.
        if (list.Count == 0) return 0;
        float result = list[0];
        for (int i = 1; i < list.Count; i++)
        {
            if (list[i] > result)
            {
                result = list[i];
            }
        }
        return result;
    }
    /// <summary>
    /// Сравнение двух цветов (используя ==) нельзя из-за потерь при переводе. Используйте этот метод вместо этого.
    /// </summary>
    public static bool IsEqual(this Color32 c1, Color32 c2)
    {
        // Color32 holds byte channels, so the four exact comparisons need no tolerance; alpha
        // counts too.
        if (c1.r != c2.r) return false;
        if (c1.g != c2.g) return false;
        if (c1.b != c2.b) return false;
        if (c1.a != c2.a) return false;
        return true;
    }
    /// <summary>
    /// [0 ; 360]
    /// </summary>
    public static float NormalizeAngle(this float angle)//[0;360]
    {
        // Steps by whole turns until the angle lies in [0, 360]; 360 itself stays 360. Examples:
        // 725 goes to 365 and then 5, and -30 goes to 330. The number of steps grows with |angle|
        // / 360.
        for (; angle > 360; angle -= 360) ;
        for (; angle < 0; angle += 360) ;
        return angle;
    }
    /// <summary>
    /// [-360 ; 360]
    /// </summary>
    public static float NormalizeAngleSigned(this float angle)// [-360;360]
    {
        // Only values beyond ±360 are wrapped, so the sign survives. Examples: 400 gives 40, -400
        // gives -40, and 300 and -300 stay as they are.
        for (; angle > 360; angle -= 360) ;
        for (; angle < -360; angle += 360) ;
        return angle;
    }
    /// <summary>
    /// [-180 ; 180]
    /// </summary>
    public static float NormalizeAngleSigned180(this float angle)// [-180;180]
    {
        // Wraps into [-180, 180] with both ends kept. Examples: 190 gives -170 and -270 gives 90.
        for (; angle > 180; angle -= 360);
        for (; angle < -180; angle += 360);
        return angle;
    }
    /// <summary>
    /// Однократный запуск метода типа void через time секунд
    /// </summary>
    public static Coroutine StartTimer(this MonoBehaviour monobeh, float time, UnityAction action)
    {
        // A zero or negative delay does not run action at once: nothing starts and null is
        // returned. The coroutine belongs to monobeh, so deactivating or destroying that object
        // before the delay ends drops the call. The returned Coroutine can be stopped with
        // StopCoroutine on the same monobeh.
        if (time <= 0) return null;
        if (action == null) return null;
        return monobeh.StartCoroutine(TimerRoutine(time, action));
    }
    static IEnumerator TimerRoutine(float time, UnityAction action)
    {
        // WaitForSeconds follows Time.timeScale, so while the scale is 0 the timer does not
        // advance.
        yield return new WaitForSeconds(time);
        if (action != null)
        {
            action();
        }
    }
    /// <summary>
    /// Однократный запуск метода типа void через time секунд реального времени
    /// </summary>
    public static Coroutine StartTimerRealtime(this MonoBehaviour monobeh, float time, UnityAction action)
    {
        // Same rules as StartTimer, but the wait uses unscaled real time and still runs out while
        // Time.timeScale is 0.
        if (time <= 0) return null;
        if (action == null) return null;
        return monobeh.StartCoroutine(TimerRealtimeRoutine(time, action));
    }
    static IEnumerator TimerRealtimeRoutine(float time, UnityAction action)
    {
        yield return new WaitForSecondsRealtime(time);
        if (action != null)
        {
            action();
        }
    }
    /// <summary>
    /// Запуск однократного метода в конце кадра типа void
    /// </summary>
    public static Coroutine StartTimerForEndOfFrame(this MonoBehaviour monobeh, UnityAction action)
    {
        // Has no delay argument: action runs once, after the current frame has been rendered.
        if (action == null) return null;
        return monobeh.StartCoroutine(TimerForEndOfFrameRoutine(action));
    }
    static IEnumerator TimerForEndOfFrameRoutine(UnityAction action)
    {
        yield return new WaitForEndOfFrame();
        if (action != null)
        {
            action();
        }
    }
    /// <summary>
    /// Совпадают ли названия материалов до первого пробела
    /// </summary>
    public static bool AnalogMaterialName(this Material m1, Material m2)
    {
        // Compares the names character by character up to the shorter length. Example: "Stone
        // (Instance)" against "Stone" matches all 5 characters, and the longer name has a space at
        // index 5, so the result is true. "Stone" against "Stones" is false.
        int len = Mathf.Min(m1.name.Length, m2.name.Length);
        for (int i = 0; i < len; i++)
        {
            // The space test comes before the comparison, so a space at position i in either name
            // returns true even if the other character differs.
            if (m1.name[i] == ' ' || m2.name[i] == ' ') return true;
            if (m1.name[i] != m2.name[i]) return false;
        }
        // After the loop the shorter name is a prefix of the longer one. The names count as alike
        // only if the longer one ends there or continues with a space. With equal lengths, longer
        // is m2.name and Length == len gives true.
        string longer = m1.name.Length > len ? m1.name : m2.name;
        return longer.Length == len || longer[len] == ' ';
    }
    /// <summary>
    /// Возвращает окончание слова "реклам"(это не ошибка, заполняется название) в русском языке.
    /// </summary>
    public static string ADLabel(int count)
    {
        // Picks the Russian plural form of the word. Last two digits 5..20 take the many-form,
        // which covers the teens. Examples: 12 and 111 give the many-form, 21 gives the singular,
        // and 104 gives the few-form. ADLabel is not an extension and is called on the class.
        // Negative counts yield negative remainders and fall through to the many-form.
        if (count % 100 >= 5 && count % 100 <= 20)
        {
            return "реклам";
        }
        int lastDigit = count % 10;
        if (lastDigit == 1)
        {
            return "реклама";
        }
        if (lastDigit >= 2 && lastDigit <= 4)
        {
            return "рекламы";
        }
        return "реклам";
    }
    /// <summary>
    /// Активация родительских объектов
    /// </summary>
    public static void ActivateAllParents(this Transform transform)
    {
        // Walks up to the scene root and activates each ancestor; the object itself is not
        // activated.
        Transform parent = transform.parent;
        while (parent != null)
        {
            parent.gameObject.SetActive(true);
            parent = parent.parent;
        }
    }
    /// <summary>
    /// Для обозначения монет и валюты в окнах с ценой(1000000 -> 1.000.000)
    /// </summary>
    public static string ToStringMoneyPoints(this int val)
    {
        // Peels off groups of three digits from the right and joins them with dots. Example:
        // 1005007 first yields ".007", then 1005 yields ".005", and the leftover 1 gives
        // "1.005.007".
        string result = "";
        int small_part = val % 1000;
        while (val > 999)
        {
            // Inner groups are zero-padded to three digits; without the padding 1005 would print
            // as "1.5".
            if (small_part < 10)
            {
                result = ".00" + small_part.ToString() + result;
            }
            else if (small_part < 100)
            {
                result = ".0" + small_part.ToString() + result;
            }
            else result = "." + small_part.ToString() + result;
            // Subtracting small_part first makes the division exact; integer division alone would
            // give the same quotient.
            val = (val - small_part) / 1000;
            small_part = val % 1000;
        }
        // The top group is printed unpadded. A negative val never enters the loop, so it is
        // printed without separators.
        result = val.ToString() + result;
        return result;
    }

    /// <summary>
    /// Лежит ли вектор с плоскостью xz слева от направления forward в плоскости xz
    /// </summary>
    public static bool IsLeft(this Vector3 forward, Vector3 vectorToPoint)
    {
        // The algebra reduces to comparing sign(fx) with sign((fx*vz - fz*vx) / fx). That is true
        // when the 2D cross product fx*vz - fz*vx is positive, meaning the vector lies
        // counterclockwise (seen from above) of forward, where left = (-fz, fx) points. Example:
        // forward +x and vector +z gives k1 = 0 and both signs +1, so true.
        Vector3 left = new Vector3(-forward.z, 0, forward.x);
        float k1 = -forward.z / forward.x;
        float b1 = k1 * left.x + left.z;
        float sign_b1 = Mathf.Sign(b1);

        float b2 = vectorToPoint.z;
        float sign_b2 = Mathf.Sign(k1 * vectorToPoint.x + b2);

        // Mathf.Sign returns 1 for 0, so a vector exactly along forward or behind it counts as
        // left when forward.x > 0 and as not left when forward.x < 0.
        if (sign_b2 == sign_b1) return true;
        else return false;
    }
    /// <summary>
    /// Same test with the Vector2's y standing for z.
    /// </summary>
    public static bool IsLeft(this Vector2 forward, Vector2 vectorToPoint)
    {
        Vector3 left = new Vector3(-forward.y, 0, forward.x);
        float k1 = -forward.y / forward.x;
        float b1 = k1 * left.x + left.z;
        float sign_b1 = Mathf.Sign(b1);

        float b2 = vectorToPoint.y;
        float sign_b2 = Mathf.Sign(k1 * vectorToPoint.x + b2);

        if (sign_b2 == sign_b1) return true;
        else return false;
    }
    /// <summary>
    /// Rotates the XZ part 90 degrees counterclockwise seen from above, for example +z to -x. y is
    /// zeroed and the length is that of the XZ projection, not normalised.
    /// </summary>
    public static Vector3 Left(this Vector3 forward)
    {
        return new Vector3(-forward.z, 0, forward.x);
    }
    /// <summary>
    /// Лежит ли вектор с плоскостью xz справа от направления forward в плоскости xz
    /// </summary>
    public static bool IsRight(this Vector3 forward, Vector3 vectorToPoint)
    {
        // Here sign_b1 equals -sign(fx), while sign_b2 matches IsLeft. The result is true when the
        // cross product fx*vz - fz*vx is negative, the clockwise side where right = (fz, -fx)
        // points.
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        float k1 = -forward.z / forward.x;
        float b1 = k1 * right.x + right.z;
        float sign_b1 = Mathf.Sign(b1);

        float b2 = vectorToPoint.z;
        float sign_b2 = Mathf.Sign(k1 * vectorToPoint.x + b2);

        if (sign_b2 == sign_b1) return true;
        else return false;
    }
    /// <summary>
    /// Vector2 form of IsRight, with y standing for z.
    /// </summary>
    public static bool IsRight(this Vector2 forward, Vector2 vectorToPoint)
    {
        Vector3 right = new Vector3(forward.y, 0, -forward.x);
        float k1 = -forward.y / forward.x;
        float b1 = k1 * right.x + right.z;
        float sign_b1 = Mathf.Sign(b1);

        float b2 = vectorToPoint.y;
        float sign_b2 = Mathf.Sign(k1 * vectorToPoint.x + b2);

        if (sign_b2 == sign_b1) return true;
        else return false;
    }
    /// <summary>
    /// Clockwise 90-degree rotation of the XZ part, for example +z to +x, with y zeroed; it is the
    /// negation of Left.
    /// </summary>
    public static Vector3 Right(this Vector3 forward)
    {
        return new Vector3(forward.z, 0, -forward.x);
    }
    /// <summary>
    /// Спереди ли вектор с плоскостью xz относительно направления forward в плоскости xz
    /// </summary>
    public static bool IsForward(this Vector3 forward, Vector3 vectorToPoint)
    {
        // Swapping in the right-hand direction makes the original forward lie on its left. IsLeft
        // then amounts to the dot product fx*vx + fz*vz being positive. Example: forward (0,0,1)
        // and vector (1,0,1) give dot 1, true.
        forward = new Vector3(forward.z, 0, -forward.x);
        return forward.IsLeft(vectorToPoint);
    }
    /// <summary>
    /// Сзади ли вектор с плоскостью xz относительно направления forward в плоскости xz
    /// </summary>
    public static bool IsBackward(this Vector3 forward, Vector3 vectorToPoint)
    {
        // With the same swap, IsRight amounts to a negative XZ dot product, meaning the vector
        // points behind the sideways line.
        forward = new Vector3(forward.z, 0, -forward.x);
        return forward.IsRight(vectorToPoint);
    }

    /// <summary>
    /// Лежит ли вектор в пределах [-45; 45] градусов относительно направления влево от forward в плоскости xz
    /// </summary>
    public static bool IsLeft_Angle45(this Vector3 forward, Vector3 vectorToPoint)
    {
        // (left + forward) and (left - forward) are the front-left and back-left diagonals;
        // halving them does not change direction. The vector must be left of the first and right
        // of the second. Example: forward +z and vector -x passes both, as -x is exactly left.
        Vector3 left = new Vector3(-forward.z, 0, forward.x);
        if (!((left + forward) * 0.5f).IsLeft(vectorToPoint)) return false;
        if (((left - forward) * 0.5f).IsRight(vectorToPoint)) return true;
        return false;
    }

    /// <summary>
    /// Лежит ли вектор в пределах [-45; 45] градусов относительно forward в плоскости xz
    /// </summary>
    public static bool IsForward_Angle45(this Vector3 forward, Vector3 vectorToPoint)
    {
        // The vector must be right of the front-left diagonal and left of the front-right
        // diagonal, a 90-degree wedge around forward. Example: forward +z and vector (0.5, 0, 1)
        // passes.
        Vector3 left = new Vector3(-forward.z, 0, forward.x);
        if (!((left + forward) * 0.5f).IsRight(vectorToPoint)) return false;
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        if (((right + forward) * 0.5f).IsLeft(vectorToPoint)) return true;
        return false;
    }

    public static string DebugString(this List<string> list)
    {
        // Separates with two spaces, unlike the numeric overloads, and leaves them after the last
        // entry too.
        string result = "";
        for (int i = 0; i < list.Count; i++)
        {
            result += list[i] + "  ";
        }
        return result;
    }

    public static Vector2 IntersectionPoint(float ax1, float ay1, float ax2, float ay2, float bx1, float by1, float bx2, float by2)
    {
        Vector2 intersect;
        // Intersection of the two infinite lines through the point pairs, not of the segments. The
        // two denominators are negatives of each other. Example: (0,0)-(2,2) against (0,2)-(2,0)
        // gives x = 8/8 and y = -8/-8, so (1,1). For parallel lines the denominator is 0, and
        // float division returns infinity or NaN instead of throwing.
        intersect.x = ((-bx1 * by2 + bx2 * by1) * (ax2 - ax1) + (ax1 * ay2 - ax2 * ay1) * (bx2 - bx1)) / ((ay2 - ay1) * (bx2 - bx1) - (by2 - by1) * (ax2 - ax1));
        intersect.y = ((-bx2 * by1 + bx1 * by2) * (ay2 - ay1) + (ax2 * ay1 - ax1 * ay2) * (by2 - by1)) / ((ax2 - ax1) * (by2 - by1) - (bx2 - bx1) * (ay2 - ay1));
        return intersect;
    }
    /// <summary>
    /// Есть ли внутри этого листа вектор, равный указанному. Важно == или .Equals() , потому что float может терять точность при ==.
    /// </summary>
    public static bool ContainsEqual(this List<Vector3> list, Vector3 vector)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Vector3.Equals compares the components exactly, whereas Unity's == on Vector3
            // accepts approximately equal vectors.
            if (list[i].Equals(vector)) return true;
        }
        return false;
    }

    public static Vector3 CenterPosition(this RectTransform rectTransform, float multiplier = 1f)
    {
        // Moves from the pivot to the rect's middle using sizeDelta as the size. Example: pivot
        // (0,0) and sizeDelta (200,100) add (100,50). sizeDelta equals the rect size only when the
        // anchors coincide, and this overload applies no scale.
        Vector2 delta = rectTransform.sizeDelta;
        Vector2 pivot = rectTransform.pivot;
        return rectTransform.position + new Vector3((0.5f - pivot.x) * delta.x, (0.5f - pivot.y) * delta.y, 0);
    }
    public static Vector3 CenterPositionGlobal(this RectTransform rectTransform, float multiplier = 1f)
    {
        // Same offset scaled by lossyScale into world units. It is applied along world X and Y, so
        // it hits the centre only for an unrotated rect.
        Vector2 delta = rectTransform.sizeDelta;
        Vector2 pivot = rectTransform.pivot;
        Vector3 scale = rectTransform.lossyScale;
        return rectTransform.position + new Vector3((0.5f - pivot.x) * delta.x * scale.x, (0.5f - pivot.y) * delta.y * scale.y, 0);
    }

    /// <summary>
    /// Приводит центр позиции ректтрансформа к центру позиции другого ректтрансформа.
    /// </summary>
    public static void AlignCenterPosition(this RectTransform rectTransform, RectTransform otherRT)
    {
        // Puts this rect's position, which is its pivot, on the other rect's world centre. The two
        // centres coincide only if this rect's pivot is (0.5, 0.5).
        Vector2 delta = otherRT.sizeDelta;
        Vector2 pivot = otherRT.pivot;
        Vector3 scale = otherRT.lossyScale;
        rectTransform.position = otherRT.position + new Vector3((0.5f - pivot.x) * delta.x * scale.x, (0.5f - pivot.y) * delta.y * scale.y, 0);
    }

    /// <summary>
    /// Проверяет, лежит ли точка в пределах прямоугольника. Точка должна быть в глобальной системе координат.
    /// </summary>
    public static bool PointInRect(this Vector2 ui_point, RectTransform rect)
    {
        // Builds the world-space box from CenterPositionGlobal and the scaled half sizes, with
        // edges excluded; ui_point must be in the same space as rect.position.
        Vector3 pos = rect.CenterPositionGlobal();
        float halfWidth = rect.sizeDelta.x * 0.5f * rect.lossyScale.x;
        float halfHeight = rect.sizeDelta.y * 0.5f * rect.lossyScale.y;
        if (ui_point.x > pos.x - halfWidth && ui_point.x < pos.x + halfWidth)
        {
            if (ui_point.y > pos.y - halfHeight && ui_point.y < pos.y + halfHeight)
            {
                return true;
            }
        }
        return false;
    }
}
