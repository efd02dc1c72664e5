/*
 * Collects debug spheres through two events, draws them as editor gizmos, draws short-lived rays
 * through a third event, and can outline a plane with debug lines. OnEnable registers the handlers
 * with this component as owner, and OnDisable calls RemoveAllObserver with that same owner.
 * Transient and persistent spheres go into separate lists, and OnDrawGizmos walks both lists on
 * every gizmo pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugDrawer : InjectorBehaviour
{
    public List<DebugSphere> debugSpheres = new List<DebugSphere>();
    public List<DebugSphere> persistentDebugSpheres = new List<DebugSphere>();

    [SerializeField]
    private int maxSphereCount = 20;

    public VallerioUtils.Event<Vector3, Color, float> DrawSphereEvent = new VallerioUtils.Event<Vector3, Color, float>();

    public VallerioUtils.Event<Vector3, Color, float> DrawPersistentSphereEvent = new VallerioUtils.Event<Vector3, Color, float>();

    public VallerioUtils.Event<Vector3, Vector3, Color> DrawRayEvent = new VallerioUtils.Event<Vector3, Vector3, Color>();

    private void OnEnable()
    {
        DrawSphereEvent.AddObserver(this, AddSphere);
        DrawPersistentSphereEvent.AddObserver(this, AddPersistentSphere);
        // Rays stay visible for half a second; the lambda draws at once and stores nothing.
        DrawRayEvent.AddObserver(this, (start, dir, color) => {
            Debug.DrawRay(start, dir, color, 0.5f);
        });
    }

    private void OnDisable()
    {
        DrawSphereEvent.RemoveAllObserver(this);
        DrawPersistentSphereEvent.RemoveAllObserver(this);
        DrawRayEvent.RemoveAllObserver(this);
    }

    public void OnDrawGizmos()
    {
        // Once more than maxSphereCount transient spheres exist, the method returns before drawing
        // anything, persistent spheres included; with the default of 20, a 21st sphere hides every
        // sphere gizmo.
        if (debugSpheres.Count > maxSphereCount)
            return;

        for (int i = 0; i < debugSpheres.Count; i++)
        {
            Gizmos.color = debugSpheres[i].color;
            Gizmos.DrawSphere(debugSpheres[i].position, debugSpheres[i].radius);
        }

        foreach (var debugSphere in persistentDebugSpheres)
        {
            Gizmos.color = debugSphere.color;
            Gizmos.DrawSphere(debugSphere.position, debugSphere.radius);
        }
    }

    private void AddSphere(Vector3 position, Color color, float radius)
    {
        DebugSphere debugSphere = new DebugSphere(position, color, radius);
        debugSpheres.Add(debugSphere);
    }

    private void AddPersistentSphere(Vector3 position, Color color, float radius)
    {
        DebugSphere debugSphere = new DebugSphere(position, color, radius);
        persistentDebugSpheres.Add(debugSphere);
    }

    public void DrawPlane(object sender, DrawPlaneEventArgs planeArgs)
    {
        // cross is perpendicular to both normal and parallel, so parallel and cross span the
        // plane. Their sum and difference are normalized into diagonals, which puts p1 to p4 one
        // unit from position. Example: normal (0,1,0) and parallel (1,0,0) give cross (0,0,-1),
        // diagonal1 (0.707,0,-0.707) and diagonal2 (-0.707,0,-0.707), a square in the XZ plane
        // with sides of about 1.414. The division by 2 has no effect once the vector is
        // normalized.
        Vector3 cross = Vector3.Cross(planeArgs.normal, planeArgs.parallel);
        Vector3 diagonal1 = ((planeArgs.parallel + cross) / 2).normalized;
        Vector3 diagonal2 = ((-planeArgs.parallel + cross) / 2).normalized;

        Vector3 p1 = planeArgs.position + diagonal1;
        Vector3 p2 = planeArgs.position + diagonal2;

        Vector3 p3 = planeArgs.position - diagonal1;
        Vector3 p4 = planeArgs.position - diagonal2;

        Color c = planeArgs.color;
        float t = planeArgs.duration;

        // The two diagonals are drawn first, then the four edges around the square, all for
        // planeArgs.duration seconds.
        Debug.DrawLine(p1, p3, c, t);
        Debug.DrawLine(p2, p4, c, t);

        Debug.DrawLine(p1, p2, c, t);
        Debug.DrawLine(p2, p3, c, t);
        Debug.DrawLine(p3, p4, c, t);
        Debug.DrawLine(p4, p1, c, t);

        // The normal ray uses Debug.DrawRay's default duration, not planeArgs.duration.
        Debug.DrawRay(planeArgs.position, planeArgs.normal, Color.green);
    }

    public class DrawPlaneEventArgs : EventArgs
    {
        public Vector3 normal;
        public Vector3 parallel;
        public Vector3 position;
        public Color color;
        public float duration;

        public DrawPlaneEventArgs(Vector3 normal, Vector3 parallel, Vector3 position, Color color, float duration)
        {
            this.normal = normal;
            this.parallel = parallel;
            this.position = position;
            this.color = color;
            this.duration = duration;
        }
    }

    public class DebugSphere
    {
        public Vector3 position;
        public Color color;
        public float radius;

        public DebugSphere(Vector3 position, Color color, float radius)
        {
            this.position = position;
            this.color = color;
            this.radius = radius;
        }
    }
}
