<html>
<head>
<title>fenvozo administration - Servlet</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Servlet</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="servlet_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Name</td><td><input type="text" name="alias" value="%alias%" size="40"></td></tr>
<tr><td>Class</td><td><input type="text" name="class_file" value="%class_file%" size="40"></td></tr>
<tr><td>Init parameters (name=value a line)</td><td><textarea name="parameters" rows="4" cols="50">%parameters%</textarea></td></tr>
<tr><td>Preload</td><td><label><input type="radio" name="preload" value="y" %preload_y%> yes</label> <label><input type="radio" name="preload" value="n" %preload_n%> no</label></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
