/*
 * Holds two base64 text constants, PRINTER_ROOT_CERT and PRINTER_ROOT_CERT2, on a class that needs
 * no instance to reach them.
 */
using System;

namespace SoldeTra
{
    public class CommonConventions
    {
        /// <summary>
        /// The constructor does no work, because constants are read through the type name, as in
        /// CommonConventions.PRINTER_ROOT_CERT, so an instance is never needed.
        /// </summary>
        public CommonConventions()
        {
        }

        /// <summary>
        /// Both are public const strings, so the C# compiler copies their values into every
        /// assembly that reads them, and a changed value takes effect there only after those
        /// assemblies are rebuilt. Each is base64 text in the form Convert.FromBase64String
        /// accepts. The two share one line, so an edit to either must leave the other's quotes and
        /// semicolon intact.
        /// </summary>
        public const String PRINTER_ROOT_CERT = "MIIC8zCCAdugAwIBAgIOAVOfB9lMMaJdCzh+jZ0wDQYJKoZIhvcNAQELBQAwJDEiMCAGA1UEAxMZcGNsLUQwMjAtc2VjdXJlLWNhLmhwLmNvbTAeFw0xNjAzMjIwMDAwMDBaFw0zNjAzMjIwMDAwMDBaMCQxIjAgBgNVBAMTGXBjbC1EMDIwLXNlY3VyZS1jYS5ocC5jb20wggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDeELb2RWGys/dwK3Noh199JvsuuF/1M2qau20ZgYT981yG4tqMrMHYkMgMOjBaOyR4Rwc8wG8eImjmurK60up7CSwrMSFNcN5wm2aggB9e5/najMpLYGDnCC4AyLdECCdx1jNVeUozN7rqbHgtJDmnfFYOACUjIIbpKTK4L5OooamMJDEOMFzL4khwePFE16gkmn3VW5jnhrKdcOMwQ9nCf+AYUWZC6iLkWUvIxusMF3uZqSgivOQp8vGhvPxLSqYfOW4ebEzRM/Sv+IuGr0BEq5cv6sXoI9pe9l09zLMVjO1hUYztBgelqURSDFiL51T0bRk9v9oNCJHd96tjqN6/AgMBAAGjIzAhMA8GA1UdEwEB/wQFMAMBAf8wDgYDVR0PAQH/BAQDAgIEMA0GCSqGSIb3DQEBCwUAA4IBAQAJ0k/R8azpoIP0UuqrpvtpKIWmNn5QEUNOvwwU10THTtD8zwHATOuKx5TT+8M+yKH7GLr1buftFSMJd+PY2b6jL1NdsDhLxArcQyThYbeiOtfjyzikRXBXoQ0QqJp+sldTYwe6+m/nP1X4APE7GeIZ7RIgHkkxs249ym05EeZ3ZZOqeKpj87fZ8cubtSAPfIdj0+1PaZ8TgBFx+wxOK8SW4Jdvj/Nun8pUs2KghyXHogYLEYSPGXsOcGJ0mTKecbnvuWNZHJy/lWhUS/qwHTAyi98fKAyWDn2WTWbQuttLpV06RU2qE0WQMslTV7q2360NosVC6Ejc2wAb7H/dRKwI";        public const String PRINTER_ROOT_CERT2 = "MIIC8zCCAdugAwIBAgIOAVhs+qye5rlVM4HKGjgwDQYJKoZIhvcNAQELBQAwJDEiMCAGA1UEAxMZcGNsLUQwMjEtc2VjdXJlLWNhLmhwLmNvbTAeFw0xNjExMTYwMDAwMDBaFw0yNjExMTYwMDAwMDBaMCQxIjAgBgNVBAMTGXBjbC1EMDIxLXNlY3VyZS1jYS5ocC5jb20wggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCvUvj0Nk7kd+Gt5bhxomgu9qBj1RLMR2+zfP+5CpQD2VIKHfo2X13DaSzivz2sPEzoMaVjdZqh+joPOcNH/6roHaC2vGuF5ZkwrM5I8TbedITAXqy54cZyQuOtnG0NK/Jo5IQmorL8lruax0s2gP1jlOBLjtZu8GG3PHHhhg1Q9qIfoGabj6+JDlHR4Mxk11jDmoHlUo7JovmdewOU7wK+BUMIehwK09pPrP9vjVbA5CYTfCdk3Ab5Vbuij8Yd7j6Y0XRe1qOSLZxLi0u7u8klU8gZZ5EE6AIRpunjSFyEM7LflvWWH6g2aSCM5+8B+vWNPmdj4CLozgBxY3Go7SjtAgMBAAGjIzAhMA8GA1UdEwEB/wQFMAMBAf8wDgYDVR0PAQH/BAQDAgIEMA0GCSqGSIb3DQEBCwUAA4IBAQBlLr39+7NF302fWzOYZWgUhUPMJHY8vD8yrt3t+QfWynEnLhpuNTOlFuc/N8qc+iINvyTqq50+bvthHYAHvd7ymSsqpjD9rzNQlvKHJK5Ll/alkMNv/TMsHHqP3z+CUR3hb7AEmq4ZlXPvuDFjDstcn3oCV7CWvGPQK2lkpswZhMNhMQXVXl1KXb2o9uaUVZTy7nhakJ0gG0nMpja0CNMl9FHygSkF+mbWqtm8gKfC/aHDma42j/5hc4A6HoT07aKzCeRV3+ZuaevOHMnhHKnRKkwNU9BrC58gC1YU0W6KxkT0OH+AxxZP9iY4vClZ733zQWB0z34mehBDan3OssNG";
    }
}
