// Stand-in for the renderer of the missing CoreJava platform library: it keeps what it is given and draws nothing.
namespace CoreJava
{
	class Graphics3D
	{
		public void setParallelView(int w, int h)
		{
		}

		public void setTransform(Transform t)
		{
		}

		public void addLight(Light l, Transform t)
		{
		}

		public void renderObject3D(Primitive p, Transform t)
		{
		}

		public void flushBuffer()
		{
		}
	}

	class Light
	{
		public void setMode(int m)
		{
		}

		public void setColor(int c)
		{
		}

		public void setIntensity(float f)
		{
		}

		public void setVector(Vector3D v)
		{
		}
	}

	class Transform
	{
		public void translate(float x, float y, float z)
		{
		}

		public void rotate(float x, float y, float z, float a)
		{
		}

		public void lookAt(Vector3D pos, Vector3D look, Vector3D up)
		{
		}
	}

	class Vector3D
	{
		public Vector3D(float x, float y, float z)
		{
		}
	}

	class Primitive
	{
		readonly int[] m_iaVertex;
		readonly int[] m_iaColor;

		public Primitive(int nVertex, int nColor)
		{
			m_iaVertex = new int[nVertex];
			m_iaColor = new int[nColor];
		}

		public int[] getVertexArray()
		{
			return m_iaVertex;
		}

		public int[] getColorArray()
		{
			return m_iaColor;
		}
	}
}
