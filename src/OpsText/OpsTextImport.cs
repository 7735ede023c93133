// The text ids are named without their namespace throughout the project, also in files that
// do not import it.
global using Elmetor.Ops.OpsText;
