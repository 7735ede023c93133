/*
 * Pairs an employee's color with a count of the tables assigned to that employee.
 */
namespace Elmetor.Ops.TableManagement
{
    class EmployeeTableAssignment
    {
        public int EmployeeColor;
        public int AssignedTableNum;

        public EmployeeTableAssignment()
        {
        }

        /// <summary>
        /// Constructor with specified color and assigned num
        /// </summary>
        /// <param name="color">Employee color assignment</param>
        /// <param name="tablenum">Number of assigned tables</param>
        public EmployeeTableAssignment(int color, int tablenum)
        {
            employeeColor = color;
            assignedTableNum = tablenum;
        }

        /// <summary>
        /// These private properties read and write the public fields, so the constructor's
        /// assignments land in EmployeeColor and AssignedTableNum.
        /// </summary>
        int employeeColor
        {
            get
            {
                return EmployeeColor;
            }
            set
            {
                EmployeeColor = value;
            }
        }
        int assignedTableNum
        {
            get
            {
                return AssignedTableNum;
            }
            set
            {
                AssignedTableNum = value;
            }
        }
    }
}
