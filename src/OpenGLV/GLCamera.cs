using Bamboo;
using OpenGLV;

namespace OpenGLV
{
	public class GLCamera
	{
		Matrax3D matrax;
		
		public GLCamera()
		{
			// Starts as the 4x4 identity, so a new camera applies no transform until moved or
			// rotated.
			matrax = new Matrax3D(new double[16] { 1, 0, 0, 0,
												 0, 1, 0, 0,
												 0, 0, 1, 0,
												 0, 0, 0, 1});
		}

		public Matrax3D Matrax
		{
			get 
			{ 
				return matrax;
			}

			set 
			{ 
				matrax = value;
			}
		}

		public void setModelViewMatrix()
		{
			VGL.glMatrixMode(VGL.GL_MODELVIEW);
			// Replaces the current modelview matrix instead of multiplying onto it, so any
			// transform pushed earlier in the frame is discarded.
			VGL.glLoadMatrixd((double[])matrax);
		}

		public void MoveView(double x, double y, double z)
		{
			matrax.Move(x, y, z);
		}

		/// <summary>
		/// Both axes are captured before either rotation, so the second rotation turns about the
		/// original X axis rather than one already turned by the first.
		/// </summary>
		public void MouseRotate(double x, double y)
		{
			VECTOR3D VX = matrax.VectorX;
			VECTOR3D VY = matrax.VectorY;

			// Horizontal mouse travel turns about the Y axis and vertical travel about X; each
			// unit of movement scales to 0.1 before EvmeFen.ToHu, so 30 units gives 3.
			matrax *= Bamboo.Matrax3D.Rotate(EvmeFen.ToHu(x*0.1), VY);

			matrax *= Bamboo.Matrax3D.Rotate(EvmeFen.ToHu(y*0.1), VX);
		}

		public void RotateLookMatrixX(double angle)
		{
			matrax *= Bamboo.Matrax3D.RotateMatrixX(angle);
		}

		public void RotateLookMatrixY(double angle)
		{
			matrax *= Bamboo.Matrax3D.RotateMatrixY(angle);
		}

		/// <summary>
		/// Unlike the X and Y variants, this passes the angle through EvmeFen.ToHu first, so
		/// callers must give it in different units.
		/// </summary>
		public void RotateLookMatrixZ(double angle)
		{
			matrax *= Bamboo.Matrax3D.RotateMatrixZ(EvmeFen.ToHu(angle));
		}

		public double[] GetArray()
		{
			return (double[])matrax;
		}

		/// <summary>
		/// The leading byte is a format marker; the sixteen doubles follow column by column, C0R0
		/// through C3R3, and ReadFile must read them in the same order.
		/// </summary>
		public void WriteFile(Autumn.EFile f)
		{
			f.WriteByte(1);
			f.WriteDouble(matrax.C0R0);
			f.WriteDouble(matrax.C0R1);
			f.WriteDouble(matrax.C0R2);
			f.WriteDouble(matrax.C0R3);
			f.WriteDouble(matrax.C1R0);
			f.WriteDouble(matrax.C1R1);
			f.WriteDouble(matrax.C1R2);
			f.WriteDouble(matrax.C1R3);
			f.WriteDouble(matrax.C2R0);
			f.WriteDouble(matrax.C2R1);
			f.WriteDouble(matrax.C2R2);
			f.WriteDouble(matrax.C2R3);
			f.WriteDouble(matrax.C3R0);
			f.WriteDouble(matrax.C3R1);
			f.WriteDouble(matrax.C3R2);
			f.WriteDouble(matrax.C3R3);
		}

		public void ReadFile(Autumn.EFile f)
		{
			// The marker byte is read and discarded without being checked.
			f.ReadByte();
			matrax.C0R0 = f.ReadDouble();
			matrax.C0R1 = f.ReadDouble();
			matrax.C0R2 = f.ReadDouble();
			matrax.C0R3 = f.ReadDouble();
			matrax.C1R0 = f.ReadDouble();
			matrax.C1R1 = f.ReadDouble();
			matrax.C1R2 = f.ReadDouble();
			matrax.C1R3 = f.ReadDouble();
			matrax.C2R0 = f.ReadDouble();
			matrax.C2R1 = f.ReadDouble();
			matrax.C2R2 = f.ReadDouble();
			matrax.C2R3 = f.ReadDouble();
			matrax.C3R0 = f.ReadDouble();
			matrax.C3R1 = f.ReadDouble();
			matrax.C3R2 = f.ReadDouble();
			matrax.C3R3 = f.ReadDouble();
		}
	}

}
