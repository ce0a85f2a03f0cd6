create table students (id int, name varchar(50), city varchar(50), gender varchar(10));
