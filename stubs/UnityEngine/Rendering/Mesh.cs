// Stand-in for Unity's Mesh, MeshFilter and CombineInstance (engine code that cannot run here): vertex data kept and combined, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        [NonSerialized] internal MeshFilter owner;

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            verts = source.vertices;
            uvs = source.uv;
            tris = source.triangles;
            bounds = source.bounds;
        }

        public Bounds bounds { get; set; }

        // Setting the vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set
            {
                verts = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvs.Clone(); }
            // Any length is kept here, whereas Unity rejects a uv array whose size differs from
            // the vertex count and logs an error.
            set { uvs = (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            // Setting the triangles leaves the bounds as they were here, whereas Unity
            // recalculates the bounds on this assignment.
            set { tris = (int[])value.Clone(); }
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts)
                b.Encapsulate(v);
            bounds = b;
        }

        // Joins the meshes into this one, each moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>();
            var u = new List<Vector2>();
            var t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null)
                    continue;
                int start = v.Count;
                foreach (Vector3 p in c.mesh.verts)
                    v.Add(c.transform.MultiplyPoint3x4(p));
                for (int i = 0; i < c.mesh.verts.Length; i++)
                    u.Add(i < c.mesh.uvs.Length ? c.mesh.uvs[i] : Vector2.zero);
                foreach (int i in c.mesh.tris)
                    t.Add(start + i);
            }
            verts = v.ToArray();
            uvs = u.ToArray();
            tris = t.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;

        public Mesh sharedMesh
        {
            get { return shared; }
            set { shared = value; }
        }

        // The first read gives this filter its own copy, as Unity does; it is then kept.
        public Mesh mesh
        {
            get
            {
                if (shared != null && shared.owner != this)
                {
                    shared = new Mesh(shared) { name = shared.name + " Instance", owner = this };
                }
                return shared;
            }
            set { shared = value; }
        }
    }
}
