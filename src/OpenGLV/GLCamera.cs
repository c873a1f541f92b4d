using Bamboo;
using OpenGLV;

namespace OpenGLV
{
	public class GLCamera
	{
		Matrix3D matrix;
		
		public GLCamera()
		{
			// Starts as the 4x4 identity, so a new camera applies no transform until moved or
			// rotated.
			matrix = new Matrix3D(new double[16] { 1, 0, 0, 0,
												 0, 1, 0, 0,
												 0, 0, 1, 0,
												 0, 0, 0, 1});
		}

		public Matrix3D Matrix
		{
			get 
			{ 
				return matrix;
			}

			set 
			{ 
				matrix = value;
			}
		}

		public void setModelViewMatrix()
		{
			VGL.glMatrixMode(VGL.GL_MODELVIEW);
			// Replaces the current modelview matrix instead of multiplying onto it, so any
			// transform pushed earlier in the frame is discarded.
			VGL.glLoadMatrixd((double[])matrix);
		}

		public void MoveView(double x, double y, double z)
		{
			matrix.Move(x, y, z);
		}

		/// <summary>
		/// Both axes are captured before either rotation, so the second rotation turns about the
		/// original X axis rather than one already turned by the first.
		/// </summary>
		public void MouseRotate(double x, double y)
		{
			VECTOR3D VX = matrix.VectorX;
			VECTOR3D VY = matrix.VectorY;

			// Horizontal mouse travel turns about the Y axis and vertical travel about X; each
			// unit of movement scales to 0.1 before EvmeFen.ToHu, so 30 units gives 3.
			matrix *= Bamboo.Matrix3D.Rotate(EvmeFen.ToHu(x*0.1), VY);

			matrix *= Bamboo.Matrix3D.Rotate(EvmeFen.ToHu(y*0.1), VX);
		}

		public void RotateLookMatrixX(double angle)
		{
			matrix *= Bamboo.Matrix3D.RotateMatrixX(angle);
		}

		public void RotateLookMatrixY(double angle)
		{
			matrix *= Bamboo.Matrix3D.RotateMatrixY(angle);
		}

		/// <summary>
		/// Unlike the X and Y variants, this passes the angle through EvmeFen.ToHu first, so
		/// callers must give it in different units.
		/// </summary>
		public void RotateLookMatrixZ(double angle)
		{
			matrix *= Bamboo.Matrix3D.RotateMatrixZ(EvmeFen.ToHu(angle));
		}

		public double[] GetArray()
		{
			return (double[])matrix;
		}

		/// <summary>
		/// The leading byte is a format marker; the sixteen doubles follow column by column, C0R0
		/// through C3R3, and ReadFile must read them in the same order.
		/// </summary>
		public void WriteFile(Autumn.EFile f)
		{
			f.WriteByte(1);
			f.WriteDouble(matrix.C0R0);
			f.WriteDouble(matrix.C0R1);
			f.WriteDouble(matrix.C0R2);
			f.WriteDouble(matrix.C0R3);
			f.WriteDouble(matrix.C1R0);
			f.WriteDouble(matrix.C1R1);
			f.WriteDouble(matrix.C1R2);
			f.WriteDouble(matrix.C1R3);
			f.WriteDouble(matrix.C2R0);
			f.WriteDouble(matrix.C2R1);
			f.WriteDouble(matrix.C2R2);
			f.WriteDouble(matrix.C2R3);
			f.WriteDouble(matrix.C3R0);
			f.WriteDouble(matrix.C3R1);
			f.WriteDouble(matrix.C3R2);
			f.WriteDouble(matrix.C3R3);
		}

		public void ReadFile(Autumn.EFile f)
		{
			// The marker byte is read and discarded without being checked.
			f.ReadByte();
			matrix.C0R0 = f.ReadDouble();
			matrix.C0R1 = f.ReadDouble();
			matrix.C0R2 = f.ReadDouble();
			matrix.C0R3 = f.ReadDouble();
			matrix.C1R0 = f.ReadDouble();
			matrix.C1R1 = f.ReadDouble();
			matrix.C1R2 = f.ReadDouble();
			matrix.C1R3 = f.ReadDouble();
			matrix.C2R0 = f.ReadDouble();
			matrix.C2R1 = f.ReadDouble();
			matrix.C2R2 = f.ReadDouble();
			matrix.C2R3 = f.ReadDouble();
			matrix.C3R0 = f.ReadDouble();
			matrix.C3R1 = f.ReadDouble();
			matrix.C3R2 = f.ReadDouble();
			matrix.C3R3 = f.ReadDouble();
		}
	}

}
